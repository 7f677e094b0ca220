/*
 * Tests of the ruleset catalog with the JSON store of the user ruleset, in a temp folder.
 */
using JyotishPro.Core.Domain;
using JyotishPro.Rulesets;

namespace JyotishPro.Tests;

public sealed class RulesetTests : IDisposable
{
    /// <summary>
    /// The "N" format gives 32 hex digits with no hyphens. xUnit builds a new instance for each
    /// test, so every test gets its own folder.
    /// </summary>
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "jp-ruleset-" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        // Deletes recursively. The existence check covers a test that never created the folder.
        if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
    }

    [Fact]
    public void Saved_user_ruleset_appears_in_the_catalog_after_refresh()
    {
        // The "sub" folder does not exist yet, so the later ReadAllText only passes if Save
        // creates it.
        var path = Path.Combine(_dir, "sub", "user-ruleset.json");
        var store = new JsonUserRulesetStore(path);
        var catalog = new DefaultRulesetCatalog(store);
        // Before anything is saved, the user-defined entry falls back to a Lahiri ruleset.
        Assert.Equal(AyanamsaType.Lahiri, catalog.GetRequired(JyotishRulesetIds.UserDefined).Ayanamsa);

        var mine = catalog.GetRequired(JyotishRulesetIds.Raman) with { ChartStyle = ChartStyle.SouthIndian, Description = "自分用" };
        store.Save(mine);
        // The file stores the ayanamsa by its enum name, in indented JSON with a space after the
        // colon.
        Assert.Contains("\"ayanamsa\": \"Raman\"", File.ReadAllText(path));
        // Without Refresh the catalog would not see the saved file.
        catalog.Refresh();

        var user = catalog.GetRequired(JyotishRulesetIds.UserDefined);
        // The catalog keeps every saved field but forces its own id and display name. Record
        // equality compares all fields.
        Assert.Equal(mine with { RulesetId = JyotishRulesetIds.UserDefined, DisplayName = "ユーザー定義" }, user);
        Assert.Equal(
            [JyotishRulesetIds.StandardLahiri, JyotishRulesetIds.Raman, JyotishRulesetIds.KpAyanamsa, JyotishRulesetIds.SouthStyle, JyotishRulesetIds.UserDefined],
            catalog.GetAll().Select(p => p.RulesetId));
    }

    [Fact]
    public void Broken_file_loads_as_nothing_and_unknown_ids_throw()
    {
        var path = Path.Combine(_dir, "user-ruleset.json");
        Directory.CreateDirectory(_dir);
        File.WriteAllText(path, "{ not json");
        var store = new JsonUserRulesetStore(path);
        // Malformed JSON and a missing file both load as null instead of throwing.
        Assert.Null(store.Load());
        Assert.Null(new JsonUserRulesetStore(Path.Combine(_dir, "missing.json")).Load());
        var catalog = new DefaultRulesetCatalog(store);
        Assert.Equal("ユーザー定義", catalog.GetRequired(JyotishRulesetIds.UserDefined).DisplayName);
        // GetRequired throws InvalidOperationException for an id the catalog does not hold, here
        // "raman".
        Assert.Throws<InvalidOperationException>(() => catalog.GetRequired("raman"));
    }
}
