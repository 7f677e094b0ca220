/*
 * Reads every reference table from CSV files embedded in this assembly, once, inside the
 * constructor, and exposes each as a read-only list or a grouped tables object. The only exception
 * is the birthplace list, which comes from a static in-code list. The mansion file is read a
 * second time in raw form to build two text lookups that its typed rows do not carry. Nothing is
 * checked while loading beyond parsing. VerifyMaster must be called afterwards to compare row
 * counts against the expected sizes and gather every mismatch into one report.
 */
using System.Reflection;
using JyotishPro.Core.Domain;
using JyotishPro.Core.Domain.Master;

namespace JyotishPro.Core.Services;

/// <summary>
/// All parsing happens in the constructor, so creating an instance costs a full read of every
/// table. A malformed number in any file makes construction throw from int.Parse or double.Parse.
/// </summary>
public sealed class EmbeddedJyotishMasterProvider : IJyotishMasterProvider
{
    /// <summary>
    /// Every CSV named below must be embedded in the assembly that defines this class, because all
    /// reads resolve against it.
    /// </summary>
    private static readonly Assembly Assembly = typeof(EmbeddedJyotishMasterProvider).Assembly;

    private static readonly Lazy<EmbeddedJyotishMasterProvider> SharedLazy = new(() => new EmbeddedJyotishMasterProvider());

    /// <summary>
    /// One process-wide instance, loaded on first use: the tables never change, so the program and
    /// the static text libraries read the same copy instead of parsing the CSVs again.
    /// </summary>
    public static EmbeddedJyotishMasterProvider Shared => SharedLazy.Value;

    /// <summary>
    /// Holds one description per mansion number, taken from the first of that mansion's pada rows.
    /// </summary>
    private readonly IReadOnlyDictionary<int, string> _nakshatraDescriptionByNo;
    /// <summary>
    /// Holds one note per (mansion number, pada) pair, so four padas of one mansion give four
    /// entries.
    /// </summary>
    private readonly IReadOnlyDictionary<(int No, int Pada), string> _nakshatraPadaNoteByKey;

    public EmbeddedJyotishMasterProvider()
    {
        // ReadRows materialises each list immediately, so every property below is fully populated
        // before the constructor returns.
        NakshatraPadas = ReadRows("nakshatra_master.csv", ToNakshatraRow);
        VargaRules = ReadRows("varga_rules.csv", ToVargaRuleRow);
        Dignities = ReadRows("dignity_master.csv", ToDignityRow);
        Friendships = ReadRows("friendship_master.csv", ToFriendshipRow);
        DrishtiRules = ReadRows("graha_drishti_master.csv", ToDrishtiRuleRow);
        YogaConditions = ReadRows("yoga_conditions.csv", ToYogaConditionRow);
        ManglikDoshaRules = ReadRows("manglik_dosha.csv", ToManglikDoshaRuleRow);
        PanchangaFormulas = ReadRows("panchanga_formulas.csv", ToPanchangaFormulaRow);
        // These fourteen tables are passed positionally into one object. VerifyMaster later reads
        // its Yoni, Gana and Nadi lists.
        Ashtakuta = new AshtakutaMasterTables(
            ReadRows("ashtakuta_varna.csv", ToVarnaRow),
            ReadRows("ashtakuta_vashya.csv", ToVashyaRow),
            ReadRows("ashtakuta_vashya_matrix.csv", ToVashyaMatrixRow),
            ReadRows("ashtakuta_tara.csv", ToTaraRow),
            ReadRows("ashtakuta_yoni.csv", ToYoniRow),
            ReadRows("ashtakuta_yoni_matrix.csv", ToYoniMatrixRow),
            ReadRows("ashtakuta_gana.csv", ToGanaRow),
            ReadRows("ashtakuta_gana_matrix.csv", ToGanaMatrixRow),
            ReadRows("ashtakuta_graha_maitri.csv", ToGrahaMaitriRashiLordRow),
            ReadRows("ashtakuta_graha_maitri_friendship.csv", ToGrahaMaitriFriendshipRow),
            ReadRows("ashtakuta_graha_maitri_scoring.csv", ToGrahaMaitriScoringRow),
            ReadRows("ashtakuta_bhakoot.csv", ToBhakootRow),
            ReadRows("ashtakuta_nadi.csv", ToNadiRow),
            ReadRows("ashtakuta_nadi_scoring.csv", ToNadiScoringRow));

        // 出生地ガゼッティアは静的な地理データであり、コード側の静的リスト
        // (BirthPlaceGazetteer.All) を参照する。CSV からは読み込まない。
        BirthPlaces = BirthPlaceGazetteer.All;
        RashiMasters = ReadRows("rashi_master.csv", ToRashiMasterRow);
        HouseMasters = ReadRows("house_master.csv", ToHouseMasterRow);
        GrahaMasters = ReadRows("graha_master.csv", ToGrahaMasterRow);
        DashaLordThemes = ReadRows("dasha_lord_theme.csv", ToDashaLordThemeRow);

        // This second read is needed because ToNakshatraRow does not map the description or
        // pada_note columns. Each raw row is reduced to just the two keys and the two texts.
        var nakshatraRows = EmbeddedCsv.ReadRows(Assembly, "nakshatra_master.csv")
            .Select(r => (No: I(r, "nakshatra_no"), Pada: I(r, "pada"), Desc: r["description"], PadaNote: r["pada_note"]))
            .ToList();
        // If the pada rows of one mansion carry different descriptions, only the first row's text
        // is kept. For example, four rows numbered 5 produce a single entry for 5.
        _nakshatraDescriptionByNo = nakshatraRows.GroupBy(x => x.No).ToDictionary(g => g.Key, g => g.First().Desc);
        // ToDictionary throws on a repeated (number, pada) pair. A duplicate in the file therefore
        // fails construction before VerifyMaster's own duplicate check can report it.
        _nakshatraPadaNoteByKey = nakshatraRows.ToDictionary(x => (x.No, x.Pada), x => x.PadaNote);
    }

    /// <summary>
    /// These properties are getter-only and are assigned once in the constructor, so their lists
    /// never change after loading.
    /// </summary>
    public IReadOnlyList<NakshatraMasterRow> NakshatraPadas { get; }
    public IReadOnlyList<VargaRuleRow> VargaRules { get; }
    public IReadOnlyList<DignityMasterRow> Dignities { get; }
    public IReadOnlyList<FriendshipRow> Friendships { get; }
    public IReadOnlyList<GrahaDrishtiRuleRow> DrishtiRules { get; }
    public IReadOnlyList<YogaConditionRow> YogaConditions { get; }
    public IReadOnlyList<ManglikDoshaRuleRow> ManglikDoshaRules { get; }
    public IReadOnlyList<PanchangaFormulaRow> PanchangaFormulas { get; }
    public AshtakutaMasterTables Ashtakuta { get; }
    public IReadOnlyList<GeoPlace> BirthPlaces { get; }
    public IReadOnlyList<RashiMasterRow> RashiMasters { get; }
    public IReadOnlyList<HouseMasterRow> HouseMasters { get; }
    public IReadOnlyList<GrahaMasterRow> GrahaMasters { get; }
    public IReadOnlyList<DashaLordThemeRow> DashaLordThemes { get; }

    /// <summary>
    /// A number absent from the file, including an out-of-range one, returns null instead of
    /// throwing.
    /// </summary>
    public string? FindNakshatraDescription(int nakshatraNo)
        => _nakshatraDescriptionByNo.TryGetValue(nakshatraNo, out var d) ? d : null;

    /// <summary>
    /// Both parts of the pair must match a loaded row. A pada that exists under a different mansion
    /// number still yields null.
    /// </summary>
    public string? FindNakshatraPadaNote(int nakshatraNo, int pada)
        => _nakshatraPadaNoteByKey.TryGetValue((nakshatraNo, pada), out var n) ? n : null;

    /// <summary>
    /// Every check runs even after an earlier one fails, so the report lists all problems at once.
    /// Validity is true only when no message was added.
    /// </summary>
    public MasterIntegrityReport VerifyMaster()
    {
        var errors = new List<string>();
        // The expected 108 is the 27 mansions checked below multiplied by 4 padas each.
        if (NakshatraPadas.Count != 108)
        {
            errors.Add($"nakshatra_master.csv の行数が108ではありません: {NakshatraPadas.Count}");
        }
        if (NakshatraPadas.Select(r => (r.NakshatraNo, r.Pada)).Distinct().Count() != NakshatraPadas.Count)
        {
            errors.Add("nakshatra_master.csv に (宿番号,パダ) の重複があります。");
        }
        if (Dignities.Count != 9) errors.Add($"dignity_master.csv の行数が9(9グラハ分)ではありません: {Dignities.Count}");
        // This table is expected to hold seven planets, not the nine required by the dignity,
        // aspect and graha tables.
        if (Friendships.Count != 7) errors.Add($"friendship_master.csv の行数が7(古典7グラハ分)ではありません: {Friendships.Count}");
        if (DrishtiRules.Count != 9) errors.Add($"graha_drishti_master.csv の行数が9(9グラハ分)ではありません: {DrishtiRules.Count}");
        if (YogaConditions.Count == 0) errors.Add("yoga_conditions.csv が空です。");
        // One message covers all three tables, so it does not say which of them has the wrong
        // count.
        if (Ashtakuta.Yoni.Count != 27 || Ashtakuta.Gana.Count != 27 || Ashtakuta.Nadi.Count != 27) errors.Add("アシュタクータの宿別対応表（ヨニ/ガナ/ナーディ）が27件(27宿)ではありません。");
        // Only a lower bound is enforced here, so any list of 1000 or more places passes.
        if (BirthPlaces.Count < 1000) errors.Add($"出生地ガゼッティアの件数が想定(約1,894件)より少なすぎます: {BirthPlaces.Count}");
        if (RashiMasters.Count != 12) errors.Add($"rashi_master.csv の行数が12(12ラーシ分)ではありません: {RashiMasters.Count}");
        if (HouseMasters.Count != 12) errors.Add($"house_master.csv の行数が12(12ハウス分)ではありません: {HouseMasters.Count}");
        if (GrahaMasters.Count != 9) errors.Add($"graha_master.csv の行数が9(9グラハ分)ではありません: {GrahaMasters.Count}");
        if (DashaLordThemes.Count != 9) errors.Add($"dasha_lord_theme.csv の行数が9(9グラハ分)ではありません: {DashaLordThemes.Count}");
        // A count below 27 means some mansion numbers have no rows at all, because this dictionary
        // gets one key per distinct number.
        if (_nakshatraDescriptionByNo.Count != 27) errors.Add($"nakshatra_master.csv の description（宿別代表文）が27件ではありません: {_nakshatraDescriptionByNo.Count}");
        if (_nakshatraPadaNoteByKey.Count != 108) errors.Add($"nakshatra_master.csv の pada_note（宿×パダ）が108件ではありません: {_nakshatraPadaNoteByKey.Count}");
        // The report carries counts for only four of the tables, together with the full error
        // list.
        return new MasterIntegrityReport(errors.Count == 0, NakshatraPadas.Count, Dignities.Count, Friendships.Count, YogaConditions.Count, errors);
    }

    /// <summary>
    /// ToList forces the mapper to run now rather than lazily. A mapper that throws on one row
    /// aborts the whole load.
    /// </summary>
    private static IReadOnlyList<T> ReadRows<T>(string fileName, Func<IReadOnlyDictionary<string, string>, T> map)
        => EmbeddedCsv.ReadRows(Assembly, fileName).Select(map).ToList();

    /// <summary>
    /// Invariant culture keeps "12.5" parsing as twelve and a half on machines whose locale uses a
    /// comma decimal separator. NumberStyles.Float also accepts exponents and a leading sign, but
    /// rejects thousands separators.
    /// </summary>
    private static double D(IReadOnlyDictionary<string, string> row, string key) => double.Parse(row[key], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
    /// <summary>
    /// With the default integer style, a value such as "3.0" or an empty cell throws a
    /// FormatException rather than being truncated or defaulted.
    /// </summary>
    private static int I(IReadOnlyDictionary<string, string> row, string key) => int.Parse(row[key], System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>
    /// The zodiac, sign and pada boundaries are parsed as doubles, while the sign names and the
    /// ruling planet stay as text.
    /// </summary>
    private static NakshatraMasterRow ToNakshatraRow(IReadOnlyDictionary<string, string> r)
        => new(I(r, "nakshatra_no"), r["sanskrit_name"], r["japanese_kana"], D(r, "start_deg_zodiac"), D(r, "end_deg_zodiac"), r["start_sign"], D(r, "start_sign_deg"), r["end_sign"], D(r, "end_sign_deg"), r["ruling_planet"], I(r, "pada"), D(r, "pada_start_deg"), D(r, "pada_end_deg"), r["pada_navamsha_sign"]);

    private static VargaRuleRow ToVargaRuleRow(IReadOnlyDictionary<string, string> r)
        => new(r["varga"], I(r, "division_count"), r["segment_width"], r["sign_category"], r["category_signs"], r["start_rule"], r["notes"], r["source_confidence"]);

    /// <summary>
    /// Exaltation and debilitation degrees, along with the ranges, are kept as unparsed strings,
    /// unlike the numeric degree columns of the mansion table.
    /// </summary>
    private static DignityMasterRow ToDignityRow(IReadOnlyDictionary<string, string> r)
        => new(r["planet"], r["exaltation_sign"], r["exaltation_degree"], r["debilitation_sign"], r["debilitation_degree"], r["own_signs"], r["moolatrikona_sign"], r["moolatrikona_range"], r["remainder_own_house_range"], r["source_confidence"]);

    private static FriendshipRow ToFriendshipRow(IReadOnlyDictionary<string, string> r)
        => new(r["planet"], r["friends_naisargika"], r["neutrals_naisargika"], r["enemies_naisargika"], r["source_confidence"]);

    private static GrahaDrishtiRuleRow ToDrishtiRuleRow(IReadOnlyDictionary<string, string> r)
        => new(r["planet"], r["aspected_houses_from_self"], r["notes"], r["ruleset_axis"], r["source_confidence"]);

    /// <summary>
    /// This table and the next two are keyed by Japanese header names, so the embedded files'
    /// headers must match these strings exactly.
    /// </summary>
    private static YogaConditionRow ToYogaConditionRow(IReadOnlyDictionary<string, string> r)
        => new(I(r, "no"), r["ヨーガ名"], r["カテゴリ"], r["成立条件(論理式)"], r["出典確度"], r["備考"]);

    private static ManglikDoshaRuleRow ToManglikDoshaRuleRow(IReadOnlyDictionary<string, string> r)
        => new(r["項目"], r["内容"], r["出典確度"]);

    private static PanchangaFormulaRow ToPanchangaFormulaRow(IReadOnlyDictionary<string, string> r)
        => new(r["要素"], r["総数"], r["一単位の角度"], r["計算式"], r["詳細"]);

    private static AshtakutaVarnaRow ToVarnaRow(IReadOnlyDictionary<string, string> r)
        => new(r["rashi"], r["rashi_en"], r["varna"], I(r, "varna_rank"));

    private static AshtakutaVashyaRow ToVashyaRow(IReadOnlyDictionary<string, string> r)
        => new(r["rashi"], r["rashi_en"], r["degree_range"], r["vashya_group"]);

    /// <summary>
    /// Points are parsed as doubles, so fractional scores in the matrix are preserved.
    /// </summary>
    private static AshtakutaVashyaMatrixRow ToVashyaMatrixRow(IReadOnlyDictionary<string, string> r)
        => new(r["groom_group"], r["bride_group"], D(r, "points"));

    private static AshtakutaTaraRow ToTaraRow(IReadOnlyDictionary<string, string> r)
        => new(I(r, "tara_no"), r["tara_name_iast"], r["tara_name_kana"], r["classification"]);

    private static AshtakutaYoniRow ToYoniRow(IReadOnlyDictionary<string, string> r)
        => new(I(r, "nakshatra_no"), r["nakshatra_name"], r["yoni_animal"], r["gender"], r["confidence"]);

    private static AshtakutaYoniMatrixRow ToYoniMatrixRow(IReadOnlyDictionary<string, string> r)
        => new(r["animal_a"], r["animal_b"], D(r, "points"), r["basis"]);

    private static AshtakutaGanaRow ToGanaRow(IReadOnlyDictionary<string, string> r)
        => new(I(r, "nakshatra_no"), r["nakshatra_name"], r["gana"]);

    private static AshtakutaGanaMatrixRow ToGanaMatrixRow(IReadOnlyDictionary<string, string> r)
        => new(r["groom_gana"], r["bride_gana"], D(r, "points"));

    private static AshtakutaGrahaMaitriRashiLordRow ToGrahaMaitriRashiLordRow(IReadOnlyDictionary<string, string> r)
        => new(r["rashi"], r["rashi_en"], r["lord"]);

    private static AshtakutaGrahaMaitriFriendshipRow ToGrahaMaitriFriendshipRow(IReadOnlyDictionary<string, string> r)
        => new(r["graha"], r["friend"], r["neutral"], r["enemy"]);

    private static AshtakutaGrahaMaitriScoringRow ToGrahaMaitriScoringRow(IReadOnlyDictionary<string, string> r)
        => new(r["relation_a_to_b"], r["relation_b_to_a"], D(r, "points"), r["note"]);

    private static AshtakutaBhakootRow ToBhakootRow(IReadOnlyDictionary<string, string> r)
        => new(r["rashi_distance_pair"], r["dosha"], D(r, "points"), r["cancellation_exception"]);

    private static AshtakutaNadiRow ToNadiRow(IReadOnlyDictionary<string, string> r)
        => new(I(r, "nakshatra_no"), r["nakshatra_name"], r["nadi"]);

    /// <summary>
    /// Points are kept as text here, unlike the other scoring tables whose points go through D.
    /// </summary>
    private static AshtakutaNadiScoringRow ToNadiScoringRow(IReadOnlyDictionary<string, string> r)
        => new(r["condition"], r["points"], r["note"]);

    private static RashiMasterRow ToRashiMasterRow(IReadOnlyDictionary<string, string> r)
        => new(I(r, "rashi_no"), r["sanskrit_name"], r["japanese_kana"], r["japanese_name"], r["element"], r["guna"], r["ruling_planet"], r["symbol"], r["description"]);

    private static HouseMasterRow ToHouseMasterRow(IReadOnlyDictionary<string, string> r)
        => new(I(r, "house_no"), r["sanskrit_name"], r["japanese_kana"], r["japanese_name"], r["karakatva"], r["description"]);

    private static GrahaMasterRow ToGrahaMasterRow(IReadOnlyDictionary<string, string> r)
        => new(I(r, "graha_no"), r["sanskrit_name"], r["japanese_name"], r["short_code"], r["karakatva"], r["natural_tendency"], r["description"]);

    /// <summary>
    /// Years and order are parsed as integers, so a fractional dasha length in the file would fail
    /// to load.
    /// </summary>
    private static DashaLordThemeRow ToDashaLordThemeRow(IReadOnlyDictionary<string, string> r)
        => new(I(r, "graha_no"), r["sanskrit_name"], r["japanese_name"], I(r, "dasha_years"), I(r, "dasha_order"), r["theme"], r["description"]);
}
