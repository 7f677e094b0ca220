/*
 * Tests of the mail draft builder (category and length, unknown categories), the premium batch
 * kinds and target selection, and the JSON stores of cockpit notes, mail templates and the report
 * layout saved and loaded in a temporary folder.
 */
using FortuneKit.Domain;
using JyotishPro.Application.Operations;
using JyotishPro.Text;

namespace JyotishPro.Tests;

public class DraftBatchAndStoreTests
{
    /// <summary>
    /// The first case, 800 characters for "love", is traced below. ResolveCategory maps the id to a
    /// category whose ReadingTheme picks the natal text to generate. Build then cuts that full text
    /// down to fit the target length.
    /// </summary>
    [Theory]
    [InlineData("love", 800, "テーマ別深掘り（恋愛・結婚）")]
    [InlineData("general", 1200, "総論（総合）")]
    public void MailDraft_LeadsWithTheCategoryAndFitsTheLength(string categoryId, int target, string firstHeading)
    {
        var category = MailDraftBuilder.ResolveCategory(categoryId);
        var text = new JyotishReadingTextGenerator(TextReadings.Master).Generate(TextReadings.Reading(), category.ReadingTheme);
        var draft = MailDraftBuilder.Build(text, category.Id, target);

        Assert.InRange(draft.CharCount, draft.LowerBound, draft.UpperBound);
        // The bounds use integer arithmetic at ±10% of the target. A target of 800 gives 720..880,
        // and a target of 1200 gives 1080..1320.
        Assert.Equal((target * 9 / 10, target * 11 / 10), (draft.LowerBound, draft.UpperBound));
        Assert.Equal(firstHeading, draft.UsedHeadings[0]);
        Assert.StartsWith($"【{firstHeading}】", draft.Text);
        // Even with the full natal text as input, the draft must leave out the 鑑定にあたって section.
        Assert.DoesNotContain("【鑑定にあたって】", draft.Text);
    }

    [Theory]
    [InlineData("仕事・転職", "work")]
    [InlineData(" LOVE ", "love")]
    [InlineData("占星術", "general")]
    [InlineData(null, "general")]
    public void MailCategory_LooseNamesAndUnknownFallBackToGeneral(string? text, string id)
    {
        // Loose resolution accepts Japanese labels such as 仕事・転職, and it trims and ignores case,
        // as with " LOVE ". Unknown text and null both resolve to general.
        Assert.Equal(id, MailDraftBuilder.ResolveCategoryFromLoose(text).Id);
        // Exact-id resolution also falls back to general when the id is unknown, rather than
        // failing.
        Assert.Equal("general", MailDraftBuilder.ResolveCategory("no-such-id").Id);
    }

    [Fact]
    public void PremiumBatch_KindsAndTargetsSkipCustomersWithoutBirthDate()
    {
        // Parse splits on commas and ignores spaces and case. Here the duplicate diff and the
        // unknown xyz are dropped, leaving Diff then Techo once each.
        Assert.Equal([PremiumBatchKind.Diff, PremiumBatchKind.Techo], PremiumBatchKinds.Parse("diff, TECHO,diff,xyz"));
        // Input that is blank after trimming means every batch kind.
        Assert.Equal(Enum.GetValues<PremiumBatchKind>(), PremiumBatchKinds.Parse(" "));

        (string, string, DateOnly, TimeOnly?, Gender)[] customers =
        [
            ("C1", "一郎", new DateOnly(1985, 6, 15), null, Gender.Male),
            ("C2", "二郎", default, null, Gender.Male),
            ("C3", "三子", new DateOnly(1990, 1, 1), new TimeOnly(8, 30), Gender.Female),
        ];
        // A null filter considers every customer. C2 has a default DateOnly, so it counts as
        // having no birth date and is reported by name instead of as a target.
        var all = PremiumBatchPlanner.SelectTargets(customers, null);
        Assert.Equal([("C1", "一郎"), ("C3", "三子")], all.Targets);
        Assert.Equal(["二郎"], all.SkippedNames);
        // With a filter, only the listed ids are considered. C2 is asked for but skipped, so it
        // still shows up in SkippedNames.
        var filtered = PremiumBatchPlanner.SelectTargets(customers, ["C3", "C2"]);
        Assert.Equal([("C3", "三子")], filtered.Targets);
        Assert.Equal(["二郎"], filtered.SkippedNames);
    }

    [Fact]
    public void CockpitNotes_SavedUpdatedDeletedAndReloaded()
    {
        var path = Path.Combine(TextReadings.TempDir(), "notes", "cockpit.json");
        // The entry is appended through one instance and read back through another, so the check
        // goes through the JSON file at this path. The folder structure does not exist yet.
        new JsonCockpitNoteStore(path).Append("C1", new CockpitNoteEntry(TextReadings.AsOf, "恋愛", 30, "最初のメモ"));

        var store = new JsonCockpitNoteStore(path);
        var saved = Assert.Single(store.Load("C1"));
        // The entry was built without an id, but it comes back with one starting J-legacy-. Update
        // and Delete below use that id as their key.
        Assert.StartsWith("J-legacy-", saved.EntryId);
        store.Update("C1", saved with { Text = "書き直し" });
        Assert.Equal("書き直し", Assert.Single(new JsonCockpitNoteStore(path).Load("C1")).Text);
        // Update matches on EntryId, and an id that is not in the file throws
        // InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => store.Update("C1", saved with { EntryId = "other" }));
        store.Delete("C1", saved.EntryId);
        Assert.Empty(store.Load("C1"));
    }

    [Fact]
    public void MailTemplatesAndReportLayout_SavedAndLoaded()
    {
        var dir = TextReadings.TempDir();
        var mail = new JsonMailTemplateStore(Path.Combine(dir, "mail", "templates.json"));
        // When no templates file exists yet, Load returns JsonMailTemplateStore.Default.
        Assert.Equal(JsonMailTemplateStore.Default, mail.Load());
        mail.Save(new MailTemplateSet("{customerName} 様", "敬具", "免責"));
        Assert.Equal(new MailTemplateSet("{customerName} 様", "敬具", "免責"), new JsonMailTemplateStore(Path.Combine(dir, "mail", "templates.json")).Load());

        var layoutPath = Path.Combine(dir, "layout", "report-layout.json");
        // Unlike the template store, a missing layout file loads as null rather than as a default
        // layout.
        Assert.Null(new JsonReportLayoutStore(layoutPath).Load());
        var layout = ReportLayoutCatalog.CreateDefault();
        // Reversing the standard chapters checks that their order is stored. The custom body is
        // left null, and it is expected to come back as null.
        new JsonReportLayoutStore(layoutPath).Save(layout with { StandardChapters = [.. layout.StandardChapters.Reverse()], CustomChapterTitle = "ご挨拶" });
        var loaded = new JsonReportLayoutStore(layoutPath).Load()!;
        Assert.Equal(layout.StandardChapters.Reverse(), loaded.StandardChapters);
        Assert.Equal(layout.LifetimeChapters, loaded.LifetimeChapters);
        Assert.Equal(("ご挨拶", (string?)null), (loaded.CustomChapterTitle, loaded.CustomChapterBody));
    }
}
