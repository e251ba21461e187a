// MUST match the GuidSymbols of CPROVER_Plugin.vsct
using System;

namespace ZalnoRia.CPROVER_Plugin
{
    /// <summary>
    /// The GUIDs are string constants because attribute arguments must be constants; the command
    /// set is also parsed once into a Guid for building CommandIDs.
    /// </summary>
    static class GuidList
    {
        public const string guidCPROVER_PluginPkgString = "c81a70dc-b35c-4239-92bb-5f00a784cc74";
        public const string guidCPROVER_PluginCmdSetString = "8345dfa0-c56a-4690-87bf-433fc432fde0";

        public static readonly Guid guidCPROVER_PluginCmdSet = new Guid(guidCPROVER_PluginCmdSetString);
    };
}
