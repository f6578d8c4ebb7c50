/*
 * Drives the built tool through its command-line jobs (key query, silent activation, reactivation
 * and deactivation) and checks three things for each: the exit code, the SOAP requests the fixture
 * recorded while the job ran, and the files left behind. The tests pin which operation and which
 * element values reach the wire, that a refused job writes nothing, and that argument errors send
 * nothing at all. The shared "Tool" collection keeps these tests from running alongside the window
 * tests, which use the same fixture and its request record.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace ActivationTool.Tests
{
    /// <summary>
    /// The unattended jobs, run as the built program against the activation service's stand-in,
    /// which refuses every call.
    /// </summary>
    [Collection("Tool")]
    public class CommandLineJobsTests
    {
        /// <summary>
        /// A minimal licence document holding an EncryptedKey element; the deactivation test
        /// expects that element's text, unchanged, as the activationKey of the encrypted-key call.
        /// </summary>
        const string Site = "<Site xmlns=\"http://obnevio.com/namespaces/license\"><EncryptedKey>RU5DUllQVEVE</EncryptedKey></Site>";

        /// <summary>
        /// Supplied by xUnit from the collection fixture; Run and RequestsDuring are the only ways
        /// these tests reach the program and the recorded requests.
        /// </summary>
        readonly ToolFixture m_tool;

        public CommandLineJobsTests(ToolFixture tool)
        {
            m_tool = tool;
        }

        [Fact]
        public void KeyQueryPrintsTheRefusalAndNeedsAKey()
        {
            string output = null;
            // Exit -7 is a refused key query; the out overload of Run captures the program's
            // output, so both the refusal message and the LookupProductClassAndVersions request
            // behind it can be checked.
            string requests = m_tool.RequestsDuring(() => Assert.Equal(-7, m_tool.Run(out output, m_tool.Exe, "-keyquery", "-key", "KQ-1")));
            Assert.Contains("SOAPAction: http://tempuri.org/IActivationService/LookupProductClassAndVersions", requests);
            Assert.Contains("<activationKey>KQ-1</activationKey>", requests);
            Assert.Contains("The activation service refused LookupProductClassAndVersions.", output);

            // Without -key the query is an argument error, -1, and runs outside the recording so
            // it cannot affect the request checks above.
            Assert.Equal(-1, m_tool.Run("-keyquery"));
        }

        [Fact]
        public void RefusedSilentActivationLeavesNoFiles()
        {
            string dir = m_tool.NewFolder();
            // A refused silent activation exits -2, but the ActivateWithMask call must still have
            // carried the key.
            string requests = m_tool.RequestsDuring(() =>
                Assert.Equal(-2, m_tool.Run("-noui", "-silent", "-key", "AK-1", "-licpath", Path.Combine(dir, "lf.licx"))));
            Assert.Contains("SOAPAction: http://tempuri.org/IActivationService/ActivateWithMask", requests);
            Assert.Contains("<activationKey>AK-1</activationKey>", requests);
            // A refusal writes neither the licence nor a key file into the folder.
            Assert.Empty(Directory.GetFileSystemEntries(dir));
        }

        /// <summary>
        /// Each way of naming the machine, the product and the files reaches the request.
        /// </summary>
        [Theory]
        [InlineData("<hostFingerprint>[0-9A-F]{32}</hostFingerprint>", "-productclass", "SERVER", "-version", "7.5")]
        [InlineData("<productClass>SERVER</productClass><productVersion>8.0</productVersion><hostFingerprint>[0-9A-F]{64}</hostFingerprint>", "-productclass", "SERVER", "-version", "8.0")]
        [InlineData("<hostFingerprint>[0-9A-F]{32}</hostFingerprint>", "-fingerprintversion", "1")]
        [InlineData("<hostFingerprint>0123456789ABCDEF0123456789ABCDEF</hostFingerprint><macAddress>0a-1b-2c-3d-4e-5f</macAddress>", "-fingerprint", "0123456789abcdef0123456789abcdef", "-hostid", "0A:1B:2C:3D:4E:5F")]
        [InlineData("<hostFingerprint>RICOH-42</hostFingerprint><macAddress></macAddress>", "-fingerprint", "RICOH-42")]
        [InlineData("<licenseFeatureMask>4</licenseFeatureMask>", "-nokeyfile")]
        [InlineData("<licenseFeatureMask>5</licenseFeatureMask>", "-licensefeaturesmask", "5")]
        [InlineData("<licenseFeatureMask>3</licenseFeatureMask>", "-communityusersasrestrictedusers", "-combinequickfieldsblocks")]
        [InlineData("<culture>de-DE</culture>", "-lang", "DE")]
        public void SilentActivationSends(string pattern, params string[] options)
        {
            string dir = m_tool.NewFolder();
            // The six fixed arguments come first and the case's options follow from index 6; two
            // options, for example, make an eight-element array.
            string[] args = new string[options.Length + 6];
            new[] { "-noui", "-silent", "-key", "AK-2", "-licpath", Path.Combine(dir, "lf.licx") }.CopyTo(args, 0);
            options.CopyTo(args, 6);
            // Every case ends in the refusal, -2; -nokeyfile alone sends mask 4, the two user and
            // block flags together send 3, an explicit -licensefeaturesmask 5 passes through as 5,
            // and -lang DE becomes culture de-DE.
            string requests = m_tool.RequestsDuring(() => Assert.Equal(-2, m_tool.Run(args)));
            // The pattern is a regular expression over the whole request log: product version 7.5
            // must give a 32-digit fingerprint and 8.0 a 64-digit one, a lower-case -fingerprint
            // arrives upper-cased, a colon host ID arrives lower-case with dashes, and a prefixed
            // device fingerprint goes with an empty macAddress.
            Assert.Matches(pattern, requests);
            Assert.Empty(Directory.GetFileSystemEntries(dir));
        }

        [Fact]
        public void SilentActivationKeepsExistingFilesUnlessOverwrite()
        {
            string dir = m_tool.NewFolder();
            string licPath = Path.Combine(dir, "lf.licx");
            File.WriteAllText(licPath, "old licence");
            // Here -licpath names the folder, which resolves to its lf.licx; because that file
            // exists and -overwrite is absent, the job stops with -2 before contacting the
            // service.
            string requests = m_tool.RequestsDuring(() => Assert.Equal(-2, m_tool.Run("-noui", "-silent", "-key", "AK-3", "-licpath", dir)));
            // An empty log proves no call was made.
            Assert.Equal("", requests);
            // The old licence is untouched and no key file appears beside it.
            Assert.Equal("old licence", File.ReadAllText(licPath));
            Assert.False(File.Exists(Path.Combine(dir, "ActivationKey")));

            // With -overwrite the same command does reach the service.
            requests = m_tool.RequestsDuring(() => Assert.Equal(-2, m_tool.Run("-noui", "-silent", "-overwrite", "-key", "AK-3", "-licpath", dir)));
            Assert.Contains("<activationKey>AK-3</activationKey>", requests);
        }

        [Fact]
        public void ReactivationSendsTheEncryptedKey()
        {
            string dir = m_tool.NewFolder();
            // Reactivation needs no activation key: the -encryptedkey value goes out in the
            // encryptedKey element of ReactivateWithMask, and the refusal again exits -2 without
            // writing files.
            string requests = m_tool.RequestsDuring(() =>
                Assert.Equal(-2, m_tool.Run("-reactivate", "-silent", "-encryptedkey", "RU5D", "-licpath", Path.Combine(dir, "lf.licx"))));
            Assert.Contains("SOAPAction: http://tempuri.org/IActivationService/ReactivateWithMask", requests);
            Assert.Contains("<encryptedKey>RU5D</encryptedKey>", requests);
            Assert.Empty(Directory.GetFileSystemEntries(dir));
        }

        [Fact]
        public void DeactivationTakesTheKeyFromTheCommandLineTheLicenceOrTheKeyFile()
        {
            // A refused deactivation exits -4; the key given as dk-1 is sent upper-cased as DK-1.
            string requests = m_tool.RequestsDuring(() => Assert.Equal(-4, m_tool.Run("-deactivate", "-silent", "-key", "dk-1")));
            Assert.Contains("SOAPAction: http://tempuri.org/IActivationService/Deactivate2", requests);
            Assert.Contains("<activationKey>DK-1</activationKey>", requests);

            string dir = m_tool.NewFolder();
            string licPath = Path.Combine(dir, "lf.licx");
            string keyPath = Path.Combine(dir, "ActivationKey");
            File.WriteAllText(licPath, Site);
            File.WriteAllText(keyPath, "DK-2");
            // With only -licpath, the licence's EncryptedKey text is sent through
            // DeactivateWithEncryptedKey2, even though a key file sits in the same folder.
            requests = m_tool.RequestsDuring(() => Assert.Equal(-4, m_tool.Run("-deactivate", "-silent", "-licpath", licPath)));
            Assert.Contains("SOAPAction: http://tempuri.org/IActivationService/DeactivateWithEncryptedKey2", requests);
            Assert.Contains("<activationKey>RU5DUllQVEVE</activationKey>", requests);

            // With only -keypath, the file's text is sent through the plain Deactivate2 call.
            requests = m_tool.RequestsDuring(() => Assert.Equal(-4, m_tool.Run("-deactivate", "-silent", "-keypath", keyPath)));
            Assert.Contains("SOAPAction: http://tempuri.org/IActivationService/Deactivate2", requests);
            Assert.Contains("<activationKey>DK-2</activationKey>", requests);
            // A refused deactivation deletes neither file.
            Assert.True(File.Exists(licPath) && File.Exists(keyPath));
        }

        /// <summary>
        /// Each rule of the command line that rejects a combination.
        /// </summary>
        [Theory]
        [InlineData("-unknown")]
        [InlineData("-noui", "-silent", "-recoveronerror", "-key", "K", "-licpath", "lf.licx")]
        [InlineData("-noui", "-silent", "-key", "K", "-licpath", "lf.licx", "-fingerprint", "0123456789ABCDEF0123456789ABCDEF")]
        [InlineData("-noui", "-silent", "-key", "K", "-licpath", "lf.licx", "-fingerprint", "SAMSUNG-1", "-hostid", "00-11-22-33-44-55")]
        [InlineData("-noui", "-silent", "-key", "K", "-licpath", "lf.licx", "-hostid", "00-11-22-33-44-55")]
        [InlineData("-noui", "-silent", "-key", "K")]
        [InlineData("-noui", "-current")]
        [InlineData("-noui", "-silent", "-key", "K", "-key", "L", "-licpath", "lf.licx")]
        [InlineData("-noui", "-silent", "-key", "K", "-licpath", "lf.licx", "-nokeyfile", "-keypath", "ActivationKey")]
        [InlineData("-noui", "-silent", "-key", "K", "-licpath", "lf.licx", "-licensefeaturesmask", "1", "-combinequickfieldsblocks")]
        [InlineData("-reactivate", "-silent", "-licpath", "lf.licx")]
        [InlineData("-deactivate", "-silent", "-key", "K", "-version", "8.0")]
        [InlineData("-keyquery", "-key", "K", "-licpath", "lf.licx")]
        [InlineData("-keyquery", "-key", "K", "-username", "u", "-proxyaddress", "http://proxy.invalid:3128")]
        [InlineData("-keyquery", "-key", "K", "-proxyaddress", "http://proxy.invalid:3128", "-proxycredentialtype", "ntlm")]
        [InlineData("-keyquery", "-key")]
        public void BadArgumentsExitWithArgumentError(params string[] args)
        {
            // Every case exits -1: an unknown option, -recoveronerror with -silent, a 32-digit
            // -fingerprint without -hostid, a device fingerprint with -hostid, -hostid alone,
            // silent activation without -licpath, -current with -noui, a repeated -key, -nokeyfile
            // with -keypath, a mask with a feature flag, reactivation without -encryptedkey,
            // deactivation with -version, a key query with -licpath, a user name with a proxy but
            // no credential type, ntlm without a user name, and -key with no value.
            string requests = m_tool.RequestsDuring(() => Assert.Equal(-1, m_tool.Run(args)));
            // The empty log shows these rules are checked before any service call.
            Assert.Equal("", requests);
        }

        [Fact]
        public void TheLogHoldsTheCommandTheAttemptAndTheExitCode()
        {
            string dir = m_tool.NewFolder();
            string log = Path.Combine(dir, "log.txt");
            // The refused deactivation exits -4 and the log is written to the file given by
            // -logpath, together with the proxy options.
            Assert.Equal(-4, m_tool.Run("-deactivate", "-silent", "-key", "LK-1", "-logpath", log,
                "-proxyaddress", "http://proxy.invalid:3128", "-proxycredentialtype", "basic", "-username", "u", "-password", "s3cret"));
            string text = File.ReadAllText(log);
            // The command line is logged with the password replaced by eight asterisks, so the
            // secret itself never reaches the file.
            Assert.Contains("-username u -password ********", text);
            Assert.DoesNotContain("s3cret", text);
            Assert.Contains("Deactivation attempt: key LK-1", text);
            Assert.Contains("Activation tool exited with code -4", text);

            // A -logpath inside a folder that does not exist makes the key query exit -6 instead
            // of the refusal's -7.
            Assert.Equal(-6, m_tool.Run("-keyquery", "-key", "LK-2", "-logpath", Path.Combine(dir, "missing", "log.txt")));
            // An argument error still takes precedence over the unusable log path: -1, not -6.
            Assert.Equal(-1, m_tool.Run("-logpath", Path.Combine(dir, "missing", "log.txt"), "-bogus"));
        }

        /// <summary>
        /// With no -logpath, the log goes to the common application data folder.
        /// </summary>
        [Fact]
        public void TheLogDefaultsToTheCommonDataFolder()
        {
            // The default log lies in a fixed subfolder of the common application data folder and
            // is shared by every run of the tool.
            string log = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "Obnevio", "LFActivationLog.txt");
            // A fresh GUID in the key makes this run's logged line unique, so an older entry in
            // the shared log cannot satisfy the check.
            string key = "LK-" + System.Guid.NewGuid().ToString("N");
            Assert.Equal(-7, m_tool.Run("-keyquery", "-key", key));
            Assert.Contains("-keyquery -key " + key, File.ReadAllText(log));
        }

        /// <summary>
        /// The request goes through the proxy, which is asked with the Basic credentials once it
        /// asks for them.
        /// </summary>
        [Fact]
        public async Task TheProxyOptionsSendTheRequestThroughTheProxy()
        {
            // Port 0 lets the system pick a free loopback port, which is read back below from
            // LocalEndpoint.
            TcpListener proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            StringBuilder seen = new StringBuilder();
            // Serves exactly two connections: the first is challenged with 407 and a Basic realm,
            // the second, which should carry the credentials, gets 502 so the call fails.
            Task serve = Task.Run(() =>
            {
                for (int i = 0; i < 2; ++i)
                {
                    using (TcpClient client = proxy.AcceptTcpClient())
                    {
                        NetworkStream stream = client.GetStream();
                        StringBuilder head = new StringBuilder();
                        // Reads one byte at a time until the blank line that ends the HTTP
                        // headers; the request body is never read.
                        while (!head.ToString().Contains("\r\n\r\n"))
                        {
                            head.Append((char)stream.ReadByte());
                        }
                        seen.Append(head);
                        byte[] answer = Encoding.ASCII.GetBytes(i == 0
                            ? "HTTP/1.1 407 Proxy Authentication Required\r\nProxy-Authenticate: Basic realm=\"proxy\"\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"
                            : "HTTP/1.1 502 Bad Gateway\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                        stream.Write(answer, 0, answer.Length);
                    }
                }
            });
            // The installed copy targets a host in the reserved .invalid domain, which cannot
            // resolve, so the request can only arrive through the proxy.
            string exe = m_tool.Install("http://activation.invalid:8733/ActivationService.svc", "0");
            int port = ((IPEndPoint)proxy.LocalEndpoint).Port;
            // After the proxy's 502 the query has failed, and the tool exits -7.
            Assert.Equal(-7, m_tool.Run(out _, exe, "-keyquery", "-key", "PK-1", "-proxyaddress", "http://127.0.0.1:" + port,
                "-proxycredentialtype", "basic", "-username", "u", "-password", "s3cret"));
            // The 10-second delay bounds the wait: if the tool never makes its second connection,
            // the delay wins and the assertion fails instead of hanging.
            Assert.Same(serve, await Task.WhenAny(serve, Task.Delay(10000)));
            proxy.Stop();
            // A request sent through a proxy carries the absolute service URI in its request line.
            Assert.Contains("POST http://activation.invalid:8733/ActivationService.svc HTTP/1.1", seen.ToString());
            // Basic credentials are the Base64 of user:password, here u:s3cret.
            Assert.Contains("Proxy-Authorization: Basic " + System.Convert.ToBase64String(Encoding.ASCII.GetBytes("u:s3cret")), seen.ToString());
        }
    }
}
