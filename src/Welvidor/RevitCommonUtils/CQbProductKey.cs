using System;

namespace Welvidor.RevitCommonUtils
{
  /// <summary>
  /// Identifies the data pertaining to a part class
  /// </summary>
  public class CQbProductKey
  {
    #region "Fields"
    /// <summary>
    /// Identifies the data pertaining to a part class
    /// </summary>
    private string idValue;

    /// <summary>
    /// Product class identifier
    /// </summary>
    private int partClassIdValue;
    #endregion

    #region "Constructors"
    /// <summary>
    /// Initializes a new instance of the <see cref="CQbProductKey"/> class.
    /// </summary>
    /// <param name="id">Identifies the data pertaining to a Revit part class</param>
    /// <param name="pcId">Part class identifier</param>
    /// <exception cref="ArgumentNullException">Thrown if the identifier is empty or a null reference</exception>
    public CQbProductKey(string id, int pcId)
    {
      // Null and empty are both rejected here, so a key built with this constructor always carries
      // a non-empty identifier; only the parameterless constructor or the public setter can leave
      // it empty.
      if (string.IsNullOrEmpty(id))
      {
        // An empty string also raises ArgumentNullException, not ArgumentException, so callers
        // catching by type must expect this one for both cases.
        throw new ArgumentNullException("id");
      }

      this.id = id;
      this.partClassId = pcId;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CQbProductKey"/> class.
    /// </summary>
    public CQbProductKey()
    {
      this.id = string.Empty;
      // -1 marks an unset part class, paired with an empty identifier.
      this.partClassId = -1;
    }
    #endregion

    #region "Properties"
    /// <summary>
    /// Gets or sets the identifier of the part class data
    /// </summary>
    public string id
    {
      get { return idValue; }
      // The setter does not repeat the constructor's check, so null or empty can be assigned
      // afterwards.
      set { idValue = value; }
    }

    /// <summary>
    /// Gets or sets the part class identifier
    /// </summary>
    public int partClassId
    {
      get { return partClassIdValue; }
      set { partClassIdValue = value; }
    }
    #endregion
  }
}
