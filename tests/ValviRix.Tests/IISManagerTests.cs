/*
 * Calls IISManager and AppPoolList directly and checks their results in the metabase XML through
 * Machine.Key and Machine.Values. Each test starts from its own fresh metabase copy. Tests that
 * build a second Machine repoint IIS_METABASE to a copy with another major IIS version, so later
 * calls in that test read the new copy rather than the field's.
 */
using System;
using System.Linq;
using System.Text;
using Xunit;

namespace ValviRix.Tests
{
    /// <summary>
    /// The rules of the IIS layer and of the pool list.
    /// </summary>
    public class IISManagerTests
    {
        private readonly Machine machine = new Machine();

        /// <summary>
        /// Only the site id and the name vary, and all other options stay fixed. The call returns
        /// an empty string on success or an error code, and appends any messages to the shared
        /// builder.
        /// </summary>
        private string CreateVDir(int siteId, string name, ref StringBuilder errors)
        {
            return new IISManager().CreateVDir("localhost", siteId, name, false, machine.Root, "ZENTAVIOIsapi.dll", false,
                false, true, true, false, false, true, true, RunMode.OutOfProc, null, false, false, "", ref errors);
        }

        [Fact]
        public void CreateVDirRefusesWhatCannotWork()
        {
            StringBuilder errors = new StringBuilder();

            // Site 3 is refused because the sample metabase has only sites 1 and 2.
            Assert.Equal("E_INVALIDARG", CreateVDir(3, "/Foo", ref errors));
            Assert.Equal("E_INVALIDARG", CreateVDir(1, "//", ref errors));
            // Both calls append to the same builder, so their messages appear in call order, each
            // ending in a newline.
            Assert.Equal("Web site 3 does not exist on \"localhost\".\nThe virtual directory name is empty.\n", errors.ToString());
            Assert.Empty(machine.Key("W3SVC/1/ROOT").Elements("Key"));

            // an IIS 4 metabase
            new Machine(4);
            // Constructing this Machine redirects IIS_METABASE to a copy whose major version is 4,
            // which CreateVDir answers with E_IS_NT.
            Assert.Equal("E_IS_NT", CreateVDir(1, "/Foo", ref errors));
        }

        [Fact]
        public void ANestedDirectoryGetsItsMissingParentKey()
        {
            StringBuilder errors = new StringBuilder();

            // The trailing slash is dropped, so the directory is created at Base/Name under site
            // 2.
            Assert.Equal("", CreateVDir(2, "/Base/Name/", ref errors));

            Assert.Equal("IIsWebDirectory", (string)machine.Key("W3SVC/2/ROOT/Base").Attribute("Class"));
            Assert.Equal(new[] { "/LM/W3SVC/2/ROOT/Base/Name" }, Machine.Values(machine.Key("W3SVC/2/ROOT/Base/Name"), "AppRoot"));
            // The OutOfProc run mode that the helper passes appears here as AppIsolated 1.
            Assert.Equal(new[] { "1" }, Machine.Values(machine.Key("W3SVC/2/ROOT/Base/Name"), "AppIsolated"));
        }

        [Fact]
        public void CreateAppPoolRefusesAnExistingNameInAnyCase()
        {
            string identity;
            // The existing pool is spelled Classic32, so the name check ignores case and the
            // message quotes the stored spelling.
            Exception ex = Assert.Throws<Exception>(() => IISManager.CreateAppPool("localhost", "CLASSIC32", true, out identity));

            Assert.Contains("\"Classic32\" already exists", ex.Message);
            Assert.Equal(3, machine.Key("W3SVC/AppPools").Elements("Key").Count());
        }

        [Fact]
        public void BeforeIIS75APoolRunsAsNetworkService()
        {
            new Machine(6);
            string identity;

            IISManager.CreateAppPool("localhost", "Older", false, out identity);

            Assert.Equal(@"NT AUTHORITY\NETWORK SERVICE", identity);
        }

        [Fact]
        public void PoolsAreNamedWithTheirBitnessAndIdentity()
        {
            AppPoolList pools = new AppPoolList("localhost");

            // Keys come in name order, each name followed by its bitness.
            Assert.Equal(new[] { "Classic32 (32-bit)", "DefaultAppPool (64-bit)", "ServiceUserPool (32-bit)" }, pools.Keys);
            Assert.Equal("Classic32 (32-bit)", pools.First32BitPoolName);
            Assert.Equal("DefaultAppPool (64-bit)", pools.DefaultPoolName);
            // The default pool runs as its own IIS AppPool account.
            Assert.Equal(@"IIS AppPool\DefaultAppPool", pools.GetDefaultPool().Identity);
            // a pool that runs as a specified user (type 3) takes its WAMUserName
            Assert.Equal("zentaviosvc", pools["ServiceUserPool (32-bit)"].Identity);
        }

        [Fact]
        public void OnlyAResolvedAccountReachesTheFolderRules()
        {
            bool found;
            // IIS_IUSRS does not resolve here, so the call reports found as false instead of
            // throwing.
            new IISManager().GrantUserReadPermissionOnDirectory("IIS_IUSRS", machine.Root, true, out found);
            Assert.False(found);

            // Mono has no Windows ACLs: the error goes to the caller, which reports it
            Assert.Throws<PlatformNotSupportedException>(() =>
                new IISManager().GrantUserReadPermissionOnDirectory(@"NT AUTHORITY\NETWORK SERVICE", machine.Root, true, out found));
        }
    }
}
