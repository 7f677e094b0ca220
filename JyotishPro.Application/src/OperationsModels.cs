/*
 * Stores consultation notes per customer in a single JSON file that maps customer IDs to lists of
 * entries, and summarises a dasha timeline as Japanese text. Every store operation reads the whole
 * file, changes the dictionary in memory and writes the whole file back. Entries saved without an
 * ID get one derived from their content whenever they are read, so updates and deletes can find
 * them.
 */
using JyotishPro.Core.Dasha;
using JyotishPro.Core.Domain;

namespace JyotishPro.Application.Operations;

/// <summary>ひとつの鑑定に紐づく鑑定メモ。EntryId で個々のメモを識別する。</summary>
public sealed record CockpitNoteEntry(DateTimeOffset SavedAt, string Theme, int ElapsedSeconds, string Text, string EntryId = "");

/// <summary>顧客ごとの鑑定メモを JSON ファイルに保存する(上書き保存)。</summary>
public sealed class JsonCockpitNoteStore : ICockpitNoteStore
{
    /// <summary>
    /// Web defaults give camelCase property names and case-insensitive matching on read.
    /// </summary>
    private static readonly System.Text.Json.JsonSerializerOptions Options =
        new(System.Text.Json.JsonSerializerDefaults.Web) { WriteIndented = true };

    private string path;
    public JsonCockpitNoteStore(string path) => this.path = path;

    public IReadOnlyList<CockpitNoteEntry> Load(string customerId)
        => ReadAll().GetValueOrDefault(customerId, new List<CockpitNoteEntry>());

    public void Append(string customerId, CockpitNoteEntry entry)
    {
        var map = ReadAll();
        var list = map.TryGetValue(customerId, out var existing) ? new List<CockpitNoteEntry>(existing) : new List<CockpitNoteEntry>();
        list.Add(EnsureId(entry));
        map[customerId] = list;
        WriteAll(map);
    }

    public void Update(string customerId, CockpitNoteEntry entry)
    {
        var map = ReadAll();
        if (!map.TryGetValue(customerId, out var existing))
            throw new InvalidOperationException("更新対象の鑑定メモが見つかりません。");
        // IDs are filled in first so that an entry stored without one matches the derived ID a
        // caller got from Load.
        var list = existing.Select(EnsureId).ToList();
        var index = list.FindIndex(x => x.EntryId == entry.EntryId);
        if (index < 0)
            throw new InvalidOperationException("更新対象の鑑定メモが見つかりません。");
        list[index] = EnsureId(entry);
        map[customerId] = list;
        WriteAll(map);
    }

    public void Delete(string customerId, string entryId)
    {
        var map = ReadAll();
        if (!map.TryGetValue(customerId, out var existing))
            return;
        // Entries with identical fields and no stored ID derive the same ID, so one call removes
        // all of them together.
        map[customerId] = existing.Select(EnsureId).Where(x => x.EntryId != entryId).ToList();
        // A customer with no notes left is dropped, so the file never keeps empty lists.
        if (map[customerId].Count == 0)
            map.Remove(customerId);
        WriteAll(map);
    }

    public void DeleteAll(string customerId)
    {
        var map = ReadAll();
        // The file is left untouched when the customer has no notes.
        if (!map.Remove(customerId))
            return;
        WriteAll(map);
    }

    private Dictionary<string, List<CockpitNoteEntry>> ReadAll()
    {
        // A missing file counts as an empty store; a file that exists but cannot be read or parsed
        // is an error instead.
        if (!File.Exists(path))
            return new Dictionary<string, List<CockpitNoteEntry>>();
        try
        {
            var raw = System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, List<CockpitNoteEntry>>>(File.ReadAllText(path), Options)
                ?? new Dictionary<string, List<CockpitNoteEntry>>();
            return raw.ToDictionary(pair => pair.Key, pair => pair.Value.Select(EnsureId).ToList());
        }
        catch (Exception ex) when (ex is System.Text.Json.JsonException or IOException or UnauthorizedAccessException)
        {
            throw new InvalidDataException($"鑑定メモファイルを読み込めません。ファイルを保護したまま復旧してください: {path}", ex);
        }
    }

    private void WriteAll(Dictionary<string, List<CockpitNoteEntry>> map)
    {
        var dir = Path.GetDirectoryName(path) ?? throw new InvalidOperationException("鑑定メモの保存先が不正です。");
        if (dir.Length > 0)
            Directory.CreateDirectory(dir);
        // The text is written to a temporary file and then moved over the real one, so a failed
        // write leaves the previous file in place.
        var tmp = path + ".tmp";
        File.WriteAllText(tmp, System.Text.Json.JsonSerializer.Serialize(map, Options));
        File.Move(tmp, path, overwrite: true);
    }

    private static CockpitNoteEntry EnsureId(CockpitNoteEntry entry)
    {
        if (!string.IsNullOrWhiteSpace(entry.EntryId))
            return entry;
        // The round-trip "O" format keeps the full timestamp and offset, so identical content
        // always hashes to the same ID.
        var raw = $"{entry.SavedAt:O}|{entry.Theme}|{entry.ElapsedSeconds}|{entry.Text}";
        var hash = Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(raw))).ToLowerInvariant();
        // SHA-256 gives 64 hex characters; 20 are kept, making a 29-character ID.
        return entry with { EntryId = "J-legacy-" + hash[..20] };
    }
}

/// <summary>現在大運・副運の要約。</summary>
public static class CurrentDashaSummary
{
    public static string? Describe(DashaTimeline timeline, DateTimeOffset asOfUtc)
    {
        var active = VimshottariCalculator.FindActive(timeline, asOfUtc);
        if (active is null) return null;
        // The third element of the active tuple is not used here.
        var (md, ad, _) = active.Value;
        var text = $"マハーダシャー（大運）{JyotishGlossary.JapaneseName(md.Lord)}期（{Fmt(md.StartUtc)}〜{Fmt(md.EndUtc)}）";
        if (ad is not null)
            text += $"・アンタルダシャー（副運）{JyotishGlossary.JapaneseName(ad.Lord)}期（{Fmt(ad.StartUtc)}〜{Fmt(ad.EndUtc)}）";
        return text;
    }

    /// <summary>
    /// Converts to the machine's local time without zero padding, for example 2024年3月5日.
    /// </summary>
    private static string Fmt(DateTimeOffset d) => d.ToLocalTime().ToString("yyyy年M月d日");
}

/// <summary>土星トランジットの区間(Start〜End の期間ごとの天宮・月からのハウスと傾向)。</summary>
public sealed record SaturnOverlaySegment(DateTimeOffset Start, DateTimeOffset End, Rashi Rashi, int HouseFromMoon, string Tendency);
