/*
 * Vendor tools behind --license-keygen, --license-issue and --license-batch. GenerateKeys writes a
 * new P-256 key pair (private-key.pem, PKCS#8; public-key.pem, SubjectPublicKeyInfo) into a folder.
 * IssueToken signs a customer's request code (text or a file holding it) into a machine-bound token.
 * GenerateBatch signs count licences that are bound to no machine, each with a serial
 * "<prefix>-<number>-<random>", one "serial<TAB>token" line each. Output goes to the --out file,
 * or to the console without one.
 */
using System.Security.Cryptography;

namespace FortuneKit.Licensing;

/// <summary>販売元向けの鍵生成・トークン発行・一括ライセンス生成。</summary>
public static class LicenseCli
{
    public const string PrivateKeyFileName = "private-key.pem";
    public const string PublicKeyFileName = "public-key.pem";

    public static void GenerateKeys(string path)
    {
        Directory.CreateDirectory(path);
        using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        File.WriteAllText(Path.Combine(path, PrivateKeyFileName), key.ExportPkcs8PrivateKeyPem());
        File.WriteAllText(Path.Combine(path, PublicKeyFileName), key.ExportSubjectPublicKeyInfoPem());
        Console.WriteLine("鍵ペアを作成しました: " + Path.GetFullPath(path));
    }

    public static void IssueToken(string? key, string? request, string reason, string? outPath)
    {
        if (key is null || request is null)
        {
            Console.Error.WriteLine("--key <秘密鍵PEM> と --request <要求コードまたはそのファイル> を指定してください。");
            return;
        }

        var code = (File.Exists(request) ? File.ReadAllText(request) : request).Trim();
        var product = code[..Math.Max(0, code.LastIndexOf('.'))];
        using var privateKey = LoadKey(key);
        Write(outPath, new LicenseService().Sign(new LicenseTokenPayload(product, code, null, reason, DateTimeOffset.UtcNow), privateKey));
    }

    public static void GenerateBatch(string? key, int count, string? outPath, string prefix)
    {
        if (key is null)
        {
            Console.Error.WriteLine("--key <秘密鍵PEM> を指定してください。");
            return;
        }

        using var privateKey = LoadKey(key);
        var service = new LicenseService();
        var lines = Enumerable.Range(1, count).Select(i =>
        {
            var serial = $"{prefix}-{i:D6}-{Convert.ToHexString(RandomNumberGenerator.GetBytes(4))}";
            return serial + "\t" + service.Sign(new LicenseTokenPayload(prefix, null, serial, "batch", DateTimeOffset.UtcNow), privateKey);
        });
        Write(outPath, string.Join(Environment.NewLine, lines));
    }

    private static ECDsa LoadKey(string keyPath)
    {
        var key = ECDsa.Create();
        key.ImportFromPem(File.ReadAllText(keyPath));
        return key;
    }

    private static void Write(string? outPath, string text)
    {
        if (outPath is null)
        {
            Console.WriteLine(text);
            return;
        }

        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(outPath))!);
        File.WriteAllText(outPath, text);
    }
}
