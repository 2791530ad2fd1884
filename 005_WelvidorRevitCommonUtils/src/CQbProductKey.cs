/*
 * Pairs a string id with an integer part class id; both properties remain settable after
 * construction.
 */
namespace Welvidor.RevitCommonUtils {
	public class CQbProductKey {
		public CQbProductKey(string id, int pcId) {
			// Empty ids are rejected like null, both raising ArgumentNullException.
			if (string.IsNullOrEmpty(id)) {
				throw new System.ArgumentNullException("id");
			}
			this.id = id;
			partClassId = pcId;
		}
		public CQbProductKey() {
			id = string.Empty;
			// The parameterless form starts with an empty id and part class -1.
			partClassId = -1;
		}
		public string id { get; set; }
		public int partClassId { get; set; }
	}
}
