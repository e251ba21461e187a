/*
 * Guards the link between code and command table. It loads CPROVER_Plugin.vsct from the test
 * output directory and compares its GuidSymbols and IDSymbols with GuidList and PkgCmdIDList, then
 * checks that the toolbar images load from the assembly resources.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using ZalnoRia.CPROVER_Plugin.Properties;
using Xunit;

namespace ZalnoRia.CPROVER_Plugin.Tests
{
    public class PackageTests
    {
        [Fact]
        public void CommandTableUsesThePackageGuidsAndCommandIds()
        {
            XNamespace ns = "http://schemas.microsoft.com/VisualStudio/2005-10-18/CommandTable";
            XDocument vsct = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CPROVER_Plugin.vsct"));
            // Single throws if a GuidSymbol name is absent or appears twice.
            Func<string, XElement> guid = name => vsct.Descendants(ns + "GuidSymbol").Single(g => (string)g.Attribute("name") == name);

            // The vsct writes GUIDs in braces and the constants have none, so the braces are added
            // here.
            Assert.Equal("{" + GuidList.guidCPROVER_PluginPkgString + "}", (string)guid("guidCPROVER_PluginPkg").Attribute("value"));
            XElement cmdSet = guid("guidCPROVER_PluginCmdSet");
            Assert.Equal("{" + GuidList.guidCPROVER_PluginCmdSetString + "}", (string)cmdSet.Attribute("value"));
            foreach (FieldInfo id in typeof(PkgCmdIDList).GetFields())
            {
                XElement symbol = cmdSet.Elements(ns + "IDSymbol").Single(s => (string)s.Attribute("name") == id.Name);
                // IDSymbol values are hex strings: "0x104" parsed with base 16 gives 260, which
                // must equal cmdidVerifyAllClaims.
                Assert.Equal((uint)id.GetValue(null), Convert.ToUInt32((string)symbol.Attribute("value"), 16));
                // Each ID must also be used by exactly one Button.
                Assert.Single(vsct.Descendants(ns + "Button"), b => (string)b.Attribute("id") == id.Name);
            }
        }

        [Fact]
        public void ToolbarPicturesLoadFromTheAssembly()
        {
            Assert.NotNull(Resources.VerifActive);
            Assert.NotNull(Resources.VerifInactive);
        }
    }
}
