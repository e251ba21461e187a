// MUST match the IDSymbols of CPROVER_Plugin.vsct
namespace ZalnoRia.CPROVER_Plugin
{
    /// <summary>
    /// Command IDs run consecutively from 0x100 to 0x107; PackageTests matches every public field
    /// here to an IDSymbol and a Button in the command table, so a new ID needs both.
    /// </summary>
    static class PkgCmdIDList
    {
        public const uint cmdidShowClaims = 0x100;
        public const uint cmdidShowClaimsOfSelectedFunction = 0x101;
        public const uint cmdidVerifyFunction = 0x102;
        public const uint cmdidVerifySelectedFunction = 0x103;
        public const uint cmdidVerifyAllClaims = 0x104;
        public const uint cmdidAbort = 0x105;
        public const uint cmdidGenerateTest = 0x106;
        public const uint cmdidOptions = 0x107;
    };
}
