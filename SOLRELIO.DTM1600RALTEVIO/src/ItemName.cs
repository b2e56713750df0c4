namespace SOLRELIO.DTM1600RALTEVIO
{
    /// <summary>
    /// Names of the device items the Ethernet port settings, the simulation pages and the discrete output helper
    /// read and write (the names of the variables of the 1600E client configuration).
    /// </summary>
    public static class ItemName
    {
        public const string DO1FixedValue = "DO1FixedValue";

        public const string Default_gateway = "Default_gateway";

        public const string DensityWaveformCode = "DensityWaveformCode";

        public const string Dup_lex = "Dup_lex";

        public const string Dup_lex1 = "Dup_lex1";

        public const string EnableAutoNegotiate = "EnableAutoNegotiate";

        public const string EnableAutoNegotiate1 = "EnableAutoNegotiate1";

        public const string FixDiscreteOutput2 = "FixDiscreteOutput2";

        public const string IPaddressDisplay = "IPaddressDisplay";

        public const string Ipaddress11 = "Ipaddress11";

        public const string LineTempWaveformCode = "LineTempWaveformCode";

        public const string MassFlowWaveformCode = "MassFlowWaveformCode";

        public const string NetMask = "NetMask";

        public const string ObtainIPDHCP = "ObtainIPDHCP";

        public const string Speed_IP = "Speed_IP";

        public const string Speed_IP1 = "Speed_IP1";
    }
}
