namespace ZalnoRia.CPROVER_Plugin
{
    /// <summary>
    /// A claim (property) listed by the checker, one row of the claim list.
    /// </summary>
    public class Claim
    {
        public string Id { get; set; }
        public string Category { get; set; }
        public string Statement { get; set; }
        public string File { get; set; }
        public int Line { get; set; }
        public int Validity { get; set; }
    }

    /// <summary>
    /// The values of Claim.Validity, as passed to InterfaceToVS.SetClaimStatusInListClaims.
    /// </summary>
    public static class VALIDITY_CODES
    {
        public const int NOT_YET_VALIDATED = 0;
        public const int VALIDATED_TRUE = 1;
        public const int VALIDATED_FALSE = -1;
        public const int VALIDATING = -2;
    }
}
