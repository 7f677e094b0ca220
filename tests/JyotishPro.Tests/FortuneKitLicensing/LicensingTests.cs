/*
 * Licence activation end to end: request code for this machine, vendor key pair and tokens from
 * LicenseCli, activation through the use cases, the product's embedded key refusing vendor-test
 * tokens, the refusal paths, and batch licences.
 */
using System.Text.Json;
using FortuneKit.Licensing;

namespace JyotishPro.Tests;

/// <summary>
/// Tests licence activation from start to finish against a key pair that LicenseCli generates in
/// each test's own temporary folder. A request code for a machine identity is signed into a token
/// by LicenseCli, and the token is then activated through the use cases or LicenseManager. The test
/// manager verifies with the generated public key and keeps the activated token at TokenPath, so a
/// later manager can re-read it. The refusal cases cover a changed signature, an unreadable file, a
/// token for another machine and the product's embedded key, and each one must leave the state at
/// "Trial" with no token file written.
/// </summary>
public sealed class LicensingTests : IDisposable
{
    // App.xaml.cs ConfigureServices の埋め込み公開鍵（対応する秘密鍵はここには無い）。ShellFixture もこれを使う。
    internal const string ProductPublicKeyPem =
        "-----BEGIN PUBLIC KEY-----\nMFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEpwEORdSo/U7GNLLGo7ZCMUGLUFPE\nN2N0EwzpqCS0Ak1xJmYZBdAUAXXcnlvHsizyjJdOnhWG1VPue7kcBqzqZA==\n-----END PUBLIC KEY-----";

    /// <summary>
    /// The machine identity is the machine name and the user name joined by '|', the same form as
    /// "OTHER-PC|someone".
    /// </summary>
    private static readonly string ThisMachine = Environment.MachineName + "|" + Environment.UserName;
    private readonly string _dir = Directory.CreateTempSubdirectory("fklicense").FullName;
    private readonly LicenseService _service = new();

    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets a fresh key pair in its own
    /// folder, and Dispose deletes that folder.
    /// </summary>
    public LicensingTests() => LicenseCli.GenerateKeys(Path.Combine(_dir, "keys"));

    public void Dispose() => Directory.Delete(_dir, true);

    private string PrivateKey => Path.Combine(_dir, "keys", LicenseCli.PrivateKeyFileName);

    private string TokenPath => Path.Combine(_dir, "state", "license.token");

    /// <summary>
    /// This manager verifies tokens against the generated public key, not the product key. The
    /// optional identity is passed through as given, and the batch test uses it to act as another
    /// PC.
    /// </summary>
    private LicenseManager VendorManager(string? machine = null) =>
        new(_service, File.ReadAllText(Path.Combine(_dir, "keys", LicenseCli.PublicKeyFileName)), TokenPath, machine);

    /// <summary>
    /// This writes a request code for the machine and signs it with the vendor private key as a
    /// "purchase". It returns the path of the token file, not the token text.
    /// </summary>
    private string IssueFor(string machine)
    {
        var requestFile = Path.Combine(_dir, "request.txt");
        File.WriteAllText(requestFile, new CreateManualActivationRequestUseCase(_service).Execute("PRO-LICENSE", machine).RequestCode);
        var tokenFile = Path.Combine(_dir, "issued.token");
        LicenseCli.IssueToken(PrivateKey, requestFile, "purchase", tokenFile);
        return tokenFile;
    }

    [Fact]
    public void TokenIssuedForThisMachineActivatesAndSurvivesNewManager()
    {
        var request = new CreateManualActivationRequestUseCase(_service).Execute("PRO-LICENSE", ThisMachine).RequestCode;
        Assert.StartsWith("PRO-LICENSE.", request);
        // The request code must not expose the raw machine name, but it must still differ between
        // machines.
        Assert.DoesNotContain(Environment.MachineName, request);
        Assert.NotEqual(request, _service.CreateRequestCode("PRO-LICENSE", "OTHER-PC|someone"));

        var manager = VendorManager();
        Assert.False(new GetLicenseStatusUseCase(manager).Execute().IsActivated);

        var status = new ActivateLicenseUseCase(manager).Execute(IssueFor(ThisMachine));
        Assert.True(status.IsActivated, status.Detail);
        Assert.Equal("PRO-LICENSE", status.Edition);
        Assert.Contains("\"IsActivated\":true", JsonSerializer.Serialize(status));
        // A new manager has no memory of the earlier activation, so this proves the token saved at
        // TokenPath is re-read and verified.
        Assert.True(new GetLicenseStatusUseCase(VendorManager()).Execute().IsActivated);

        // 保存済みトークンを書き換えると、次の状態確認で体験版に戻る。
        var stored = File.ReadAllText(TokenPath);
        // This replaces every occurrence of the character at index 5 with 'A', or with 'B' when
        // that character is already 'A'. The stored token then no longer verifies.
        File.WriteAllText(TokenPath, stored.Replace(stored[5], stored[5] == 'A' ? 'B' : 'A'));
        Assert.Equal("Trial", VendorManager().GetStatus().Edition);
    }

    [Fact]
    public void ProductKeyRefusesTokenSignedByVendorToolsKey()
    {
        // The product key's private half is not available here, so a token signed by the per-test
        // vendor key must fail verification. The refusal must be reported as a signature problem
        // ("署名"), and nothing may be saved.
        var manager = new LicenseManager(_service, ProductPublicKeyPem, TokenPath, null);
        var status = new ActivateLicenseUseCase(manager).Execute(IssueFor(ThisMachine));
        Assert.Contains("署名", status.Detail);
        Assert.False(manager.GetStatus().IsActivated);
        Assert.False(File.Exists(TokenPath));
    }

    [Theory]
    [InlineData("bad-signature", "署名")]
    [InlineData("unreadable-file", "署名")]
    [InlineData("other-machine", "このPC向け")]
    public void RefusedTokenLeavesTrial(string kind, string reason)
    {
        // Activate is given a file path for the other-machine and unreadable-file cases, and the
        // token text itself for the bad-signature case.
        var token = kind switch
        {
            "other-machine" => IssueFor("OTHER-PC|someone"),
            "unreadable-file" => Path.Combine(_dir, "garbage.token"),
            _ => File.ReadAllText(IssueFor(ThisMachine)),
        };
        if (kind == "unreadable-file")
        {
            File.WriteAllBytes(token, [0xFF, 0x00, 0x2E, 0x80, 0x13]);
        }
        else if (kind == "bad-signature")
        {
            // The character three places after the last '.' is swapped between 'A' and 'B', so the
            // signature changes while the token keeps its shape.
            var sig = token.LastIndexOf('.') + 3;
            token = token[..sig] + (token[sig] == 'A' ? 'B' : 'A') + token[(sig + 1)..];
        }

        var manager = VendorManager();
        var status = manager.Activate(token);
        Assert.False(status.IsActivated);
        Assert.Contains(reason, status.Detail);
        Assert.Equal("Trial", manager.GetStatus().Edition);
        Assert.False(File.Exists(TokenPath));
    }

    [Fact]
    public void BatchLicenceActivatesAnyMachine()
    {
        var batchFile = Path.Combine(_dir, "batch.tsv");
        // This writes three tab-separated lines, with an ID starting "JYO-" in column 0 and a
        // token in column 1.
        LicenseCli.GenerateBatch(PrivateKey, 3, batchFile, "JYO");
        var lines = File.ReadAllLines(batchFile).Select(l => l.Split('\t')).ToList();
        Assert.Equal(3, lines.Select(l => l[0]).Distinct().Count(s => s.StartsWith("JYO-")));

        // The token from the second line activates on a machine identity other than this one, and
        // the status detail names that line's ID.
        var status = VendorManager("ANOTHER-PC|user").Activate(lines[1][1]);
        Assert.True(status.IsActivated, status.Detail);
        Assert.Contains(lines[1][0], status.Detail);
    }
}
