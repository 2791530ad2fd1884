using Welvidor.RevitCommonUtils;

namespace Welvidor.BelviLix.Common.Element
{
    /// <summary>
    /// The shared parameters that element views read, by their BelviLix names.
    /// </summary>
    public static class SharedParam
    {
        public const CSharedParamId SP_PG_USER_CODE_ID = CSharedParamId.sharedparam_user_code;
    }
}
