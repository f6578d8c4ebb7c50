/*
 * Tests, without running the program, the helpers that turn -licpath and -keypath into file names,
 * validate paths, delete files, and recognise host IDs and fingerprints. Each test gets its own
 * empty folder under the temp directory, created in the constructor and removed with its contents
 * in Dispose, so no test sees another's files.
 */
using System;
using System.IO;
using Xunit;

namespace ActivationTool.Tests
{
    /// <summary>
    /// The path, host ID and fingerprint rules that activation and deactivation rest on.
    /// </summary>
    public class RulesTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so the GUID gives each test its own folder.
        /// </summary>
        readonly string m_dir = Path.Combine(Path.GetTempPath(), "activationtool-rules-" + Guid.NewGuid().ToString("N"));

        public RulesTests()
        {
            Directory.CreateDirectory(m_dir);
        }

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
        }

        [Fact]
        public void LicenceAndKeyPathsResolveFoldersToTheirFileNames()
        {
            string licPath;
            // A folder resolves to lf.licx inside it, while a path with a file part is kept as
            // given.
            Assert.True(Utils.TryGetLicPath(m_dir, out licPath));
            Assert.Equal(Path.Combine(m_dir, "lf.licx"), licPath);
            Assert.True(Utils.TryGetLicPath(Path.Combine(m_dir, "my.licx"), out licPath));
            Assert.Equal(Path.Combine(m_dir, "my.licx"), licPath);
            // Empty input fails and sets the out value to null; a path containing a NUL character
            // fails too.
            Assert.False(Utils.TryGetLicPath("", out licPath));
            Assert.Null(licPath);
            Assert.False(Utils.TryGetLicPath("bad\0path", out licPath));

            string keyPath;
            // The first argument wins when given: a folder gets ActivationKey inside it and a file
            // name stays as it is; when it is null the second folder supplies the location, and
            // with both null the call fails.
            Assert.True(Utils.TryGetKeyPath(m_dir, null, out keyPath));
            Assert.Equal(Path.Combine(m_dir, "ActivationKey"), keyPath);
            Assert.True(Utils.TryGetKeyPath(null, m_dir, out keyPath));
            Assert.Equal(Path.Combine(m_dir, "ActivationKey"), keyPath);
            Assert.True(Utils.TryGetKeyPath(Path.Combine(m_dir, "key.txt"), "/elsewhere", out keyPath));
            Assert.Equal(Path.Combine(m_dir, "key.txt"), keyPath);
            Assert.False(Utils.TryGetKeyPath(null, null, out keyPath));
        }

        [Fact]
        public void FilePathsMustNameAFile()
        {
            Assert.True(Utils.ValidateFilePath(Path.Combine(m_dir, "log.txt")));
            // A trailing separator names a folder rather than a file, so validation fails.
            Assert.False(Utils.ValidateFilePath(m_dir + Path.DirectorySeparatorChar));
            Assert.False(Utils.ValidateFilePath(null));
            Assert.True(Utils.ValidateFolder(m_dir));
            Assert.False(Utils.ValidateFolder("bad\0path"));
        }

        [Fact]
        public void SafeDeleteFileFailsOnlyWhereAFileStays()
        {
            string file = Path.Combine(m_dir, "lf.licx");
            File.WriteAllText(file, "licence");
            // SafeDeleteFile reports whether the file is gone afterwards: true after deleting it,
            // true again once it is already absent, and true for null.
            Assert.True(Utils.SafeDeleteFile(file));
            Assert.False(File.Exists(file));
            Assert.True(Utils.SafeDeleteFile(file));
            Assert.True(Utils.SafeDeleteFile(null));
        }

        [Theory]
        [InlineData("00-1a-2b-3c-4d-5e", true)]
        [InlineData("00:1A:2B:3C:4D:5E", true)]
        [InlineData("00-1a:2b-3c-4d-5e", false)]
        [InlineData("00-1a-2b-3c-4d", false)]
        [InlineData("00-1a-2b-3c-4d-5g", false)]
        [InlineData(null, false)]
        public void HostIdsAreMacAddresses(string hostID, bool valid)
        {
            // A valid host ID is six two-digit hex pairs in either case, joined throughout by one
            // kind of separator, dash or colon; five pairs, mixed separators or a non-hex digit
            // fail.
            Assert.Equal(valid, Utils.IsValidHostId(hostID));
        }

        [Fact]
        public void DeviceFingerprintsAreToldByTheirPrefix()
        {
            // The prefixes are matched regardless of case, each check accepts only its own prefix,
            // and null is never a match.
            Assert.True(Utils.IsRicohFingerprint("ricoh-1234"));
            Assert.True(Utils.IsSamsungFingerprint("SAMSUNG-1234"));
            Assert.False(Utils.IsRicohFingerprint("SAMSUNG-1234"));
            Assert.False(Utils.IsSamsungFingerprint(null));
            Assert.False(Utils.IsRicohFingerprint(null));
        }

        [Fact]
        public void FingerprintVariantsDifferAndTakeTheFingerprintForm()
        {
            // The fingerprint depends on both the host and the variant and is the same on a repeat
            // call; its hex is upper-case and passes IsValidFingerprint.
            Fingerprint one = Fingerprint.GetFingerprint("host-a", 1);
            Fingerprint two = Fingerprint.GetFingerprint("host-a", 2);
            Assert.NotEqual(one.HexData, two.HexData);
            Assert.Equal(one.HexData, Fingerprint.GetFingerprint("host-a", 1).HexData);
            Assert.NotEqual(one.HexData, Fingerprint.GetFingerprint("host-b", 1).HexData);
            Assert.Equal(one.HexData.ToUpperInvariant(), one.HexData);
            Assert.True(Fingerprint.IsValidFingerprint(one.HexData));
            Assert.True(Fingerprint.IsValidFingerprint(two.HexData));
            Assert.False(Fingerprint.IsValidFingerprint("XYZ"));
            Assert.False(Fingerprint.IsValidFingerprint(null));
            // HostID is either empty or a valid host ID in lower case.
            Assert.True(one.HostID == "" || Utils.IsValidHostId(one.HostID));
            Assert.Equal(one.HostID.ToLowerInvariant(), one.HostID);
        }

        [Theory]
        [InlineData("SERVER", "7.9", 1)]
        [InlineData("server", "8.0", 2)]
        [InlineData("NOPRODUCT", "7.0", 2)]
        public void TheFingerprintVersionFollowsTheProductVersion(string productClass, string version, int expected)
        {
            // With class SERVER, version 7.9 uses variant 1 and 8.0 uses variant 2, the class
            // being matched in any case; the class NOPRODUCT gets 2 even at 7.0.
            Assert.Equal(expected, Fingerprint.GetFingerprintVersion(productClass, new Version(version)));
        }
    }
}
