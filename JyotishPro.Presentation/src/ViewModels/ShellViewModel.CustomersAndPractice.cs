/*
 * Turns a computed reading into v2 chapter lines and chart images, and drives the customer,
 * reading-history, birthday, appointment, revenue, nakshatra-lookup and JSON-export parts of the
 * shell. Every use case is awaited synchronously with GetAwaiter().GetResult(). Most loaders catch
 * every exception and leave their collections empty or partly filled. Shared properties carry
 * state between steps: the intake fields feed CreateCustomer and are refilled by
 * ReproduceReadingSession, and SelectedCustomer scopes history, saving and deletion. Customers
 * must be loaded before RefreshCustomerAlerts and RefreshDashboardSummary produce current counts,
 * and both AddAppointment and LoadPractice end by calling RefreshRevenue.
 */
using CommunityToolkit.Mvvm.Input;

using FortuneKit.Application.Customers;
using FortuneKit.Application.Operations;
using FortuneKit.Application.Practice;
using FortuneKit.Domain;
using FortuneKit.Presentation.ViewModels;

using JyotishPro.Application.Operations;
using JyotishPro.Core.Charting;
using JyotishPro.Core.Dasha;
using JyotishPro.Core.Domain;
using JyotishPro.Core.Services;
using JyotishPro.Presentation.Models;
using JyotishPro.Presentation.Navigation;

namespace JyotishPro.Presentation.ViewModels;

public partial class ShellViewModel : FortuneShellViewModelBase
{
    /// <summary>
    /// 解説文庫 v2 の章（賦算オーバーレイ要約・ダシャー完全ガイド・ヨーガ完全ガイド・領域別の読み）を組み立てる。
    /// </summary>
    private IReadOnlyList<ReadingLineDto> BuildV2ChapterLines(JyotishReading reading)
    {
        // The result is never null, and the chapter order is fixed: the overlay summary (only when
        // a timeline exists), then the dasha guide base and deep dive, then the yoga guide base
        // and deep dive, then the domain readings.
        var lines = new List<ReadingLineDto>();
        if (!JyotishPro.Text.Library.PremiumReadingLibrary.Enabled)
        {
            return lines;   // 文庫OFF: 章を出さない
        }

        var timeline = reading.VimshottariTimeline;
        // The lifetime window runs from the first maha dasha's start to the last one's end.
        // Indexing [0] and [^1] needs at least one period, so the overlay summary is skipped when
        // the list is empty.
        if (timeline.MahaDashaPeriods.Count > 0)
        {
            var lifeStart = timeline.MahaDashaPeriods[0].StartUtc;
            var lifeEnd = timeline.MahaDashaPeriods[^1].EndUtc;

            // 今生の範囲での賦算オーバーレイ
            var episodes = LifetimeReportLineBuilder.ComputeSadeSatiEpisodes(_engine, reading, LifetimeReportLineBuilder.SadeSatiLookaheadYears);
            var segments = DashaGocharaOverlayBuilder.ComputeSaturnSegments(_engine, reading, lifeStart, lifeEnd);
            lines.AddRange(DashaGocharaOverlayBuilder.BuildOverlaySummaryLines(episodes, segments, lifeStart));
        }

        // 解説文庫 v2（新章）
        lines.AddRange(DashaGocharaOverlayBuilder.BuildDashaGuideBaseLines(_master));
        lines.AddRange(BuildDashaGuideDeepDiveLines());
        lines.AddRange(DashaGocharaOverlayBuilder.BuildYogaGuideBaseLines(_master));
        lines.AddRange(BuildYogaGuideDeepDiveLines(_master));
        lines.AddRange(DashaGocharaOverlayBuilder.BuildDomainReadingLines(reading, _master));
        return lines;
    }

    /// <summary>
    /// 「ダシャー完全ガイド」の深読み：ダシャー支配星 × 領域の組合せごとに文庫の本文を章化する。
    /// 返却順は Vimshottari の支配星順 × 領域キーの順。
    /// </summary>
    public static IReadOnlyList<ReadingLineDto> BuildDashaGuideDeepDiveLines()
    {
        // The library switch is checked again here because this method is public and static and
        // can be called on its own.
        var lines = new List<ReadingLineDto>();
        if (!JyotishPro.Text.Library.PremiumReadingLibrary.Enabled)
        {
            return lines;
        }

        // Lines come out lord by lord and, within each lord, in DomainKeys order. A pair with no
        // library entry is skipped, so for example 9 lords × 5 keys with two missing entries gives
        // 43 lines.
        foreach (var lord in VimshottariCalculator.Order)
        {
            foreach (var domainKey in JyotishPro.Text.Library.DashaLordDomainLibrary.DomainKeys)
            {
                var entry = JyotishPro.Text.Library.DashaLordDomainLibrary.Find(lord, domainKey);
                if (entry is null)
                {
                    continue;
                }

                // The label joins the lord's Japanese name, 期: and the domain label, so each line
                // names its lord and domain pair.
                lines.Add(new ReadingLineDto(
                    Group: "ダシャー完全ガイド",
                    Label: JyotishGlossary.JapaneseName(lord) + "期:" +
                           JyotishPro.Text.Library.DashaLordDomainLibrary.DomainLabel(domainKey),
                    Value: entry.Title,
                    Note: entry.Body));
            }
        }

        return lines;
    }

    /// <summary>
    /// 「ヨーガ完全ガイド」の深読み：ヨーガ条件表の番号順に、文庫にある本文を章化する。
    /// </summary>
    public static IReadOnlyList<ReadingLineDto> BuildYogaGuideDeepDiveLines(IJyotishMasterProvider master)
    {
        var lines = new List<ReadingLineDto>();
        if (!JyotishPro.Text.Library.PremiumReadingLibrary.Enabled)
        {
            return lines;
        }

        // Sorting by No makes the output follow the condition table's numbering whatever order the
        // provider returns. A row with no library entry yields no line, and row 3 named X is
        // labelled "3. X:深読み".
        foreach (var row in master.YogaConditions.OrderBy(r => r.No))
        {
            var entry = JyotishPro.Text.Library.YogaLibrary.Find(row.No);
            if (entry is null)
            {
                continue;
            }

            lines.Add(new ReadingLineDto(
                Group: "ヨーガ完全ガイド",
                Label: $"{row.No}. {row.YogaName}:深読み",
                Value: entry.Title,
                Note: entry.Body));
        }

        return lines;
    }

    /// <summary>
    /// Always returns five elements in a fixed order. Both chart SVGs use the current ruleset's
    /// chart style, and the timeline and overlay SVGs are whatever those properties hold at call
    /// time.
    /// </summary>
    private string[] BuildPersonalChartSvgs(JyotishReading reading)
    {
        // D1・D9の盤、ダシャー年表、空欄、ダシャー×ゴーチャラのオーバーレイの順。
        return
        [
            ChartSvgBuilder.SingleVargaSvg(reading, VargaChart.D1, CurrentRuleset.ChartStyle),
            ChartSvgBuilder.SingleVargaSvg(reading, VargaChart.D9, CurrentRuleset.ChartStyle),
            DashaTimelineSvg,
            "",
            DashaGocharaOverlaySvg
        ];
    }

    [RelayCommand]
    private async Task PolishReadingTextAsync()
    {
        // The editor text wins. PreviewText is used only when ReadingEditorText is null, so a
        // non-null but blank editor text is not replaced by the preview and is rejected by the
        // check below.
        var text = ReadingEditorText ?? PreviewText;
        if (string.IsNullOrWhiteSpace(text))
        {
            StatusMessage = "仕上げ対象の鑑定文がありません。";
            return;
        }

        // The polished text replaces the editor content, and the result's Mode becomes the status
        // message.
        var result = await _polishText.ExecuteAsync(text);
        ReadingEditorText = result.Text;
        StatusMessage = result.Mode;
    }

    /// <summary>
    /// 顧客一覧の再読み込み。
    /// </summary>
    private void LoadCustomers()
    {
        try
        {
            // Initialization runs before the search. Both collections are cleared only after the
            // search returns, so if either call throws, the previous list stays as it was.
            _initializeCustomerStore.ExecuteAsync().GetAwaiter().GetResult();
            var items = _searchCustomers.ExecuteAsync(new CustomerSearchQuery("", 100, 0)).GetAwaiter().GetResult();

            Customers.Clear();
            GroupMembers.Clear();
            foreach (var item in items)
            {
                var birthPlace = "";
                try
                {
                    // A per-customer lookup fills the birth place. A null customer or a failed
                    // lookup empties only that row's place and does not stop the loop.
                    birthPlace = _getCustomer.ExecuteAsync(item.CustomerId).GetAwaiter().GetResult()?.BirthPlace ?? "";
                }
                catch
                {
                    // 出生地が取れなくても一覧は出す。
                }

                // Customers and GroupMembers are filled in step, each member wrapping the same
                // list item. A missing last theme is shown as 未実行.
                var listItem = new CustomerListItem(
                    item.CustomerId,
                    item.DisplayName,
                    item.Kana,
                    item.BirthDate,
                    item.BirthTime,
                    GenderLabel(item.Gender),
                    birthPlace,
                    string.IsNullOrEmpty(item.LastReadingTheme) ? "未実行" : item.LastReadingTheme);
                Customers.Add(listItem);
                GroupMembers.Add(new SelectableMember(listItem));
            }
        }
        catch
        {
            // DB未接続時は顧客一覧なし。
        }
    }

    private static string GenderLabel(Gender gender) => gender switch
    {
        Gender.Male => "男",
        Gender.Female => "女",
        _ => "不明"
    };

    /// <summary>
    /// Input is trimmed first, so " 女性 " gives Female. Anything not listed becomes Other, which
    /// GenderLabel shows as 不明.
    /// </summary>
    private static Gender ParseGender(string text) => text.Trim() switch
    {
        "男" or "男性" => Gender.Male,
        "女" or "女性" => Gender.Female,
        _ => Gender.Other
    };

    /// <summary>
    /// Serves as the CanExecute of DeleteSelectedCustomer.
    /// </summary>
    public bool CanDeleteSelectedCustomer => SelectedCustomer is not null;

    [RelayCommand]
    private void CreateCustomer()
    {
        if (IsTrial)
        {
            StatusMessage = "体験版では顧客登録はご利用いただけません。ライセンス認証で顧客管理が使えるようになります。";
            return;
        }

        // 出生日が数値として読めないときは登録しない。
        if (!int.TryParse(IntakeYearText, out var year) ||
            !int.TryParse(IntakeMonthText, out var month) ||
            !int.TryParse(IntakeDayText, out var day))
        {
            StatusMessage = "出生日の入力が正しくありません。";
            return;
        }

        // An impossible date such as 2023/2/30 passes the integer check, makes the DateOnly
        // constructor throw, and is not registered.
        var name = DisplayNameOrGuest();
        var gender = ParseGender(IntakeGenderText);
        DateOnly date;
        try
        {
            date = new DateOnly(year, month, day);
        }
        catch
        {
            StatusMessage = "出生日の入力が正しくありません。";
            return;
        }

        // Birth time is optional and is set only when both hour and minute parse. Values are
        // clamped rather than rejected, so 25:70 becomes 23:59.
        TimeOnly? time = int.TryParse(IntakeHourText, out var hourValue) && int.TryParse(IntakeMinuteText, out var minuteValue)
            ? new TimeOnly(Math.Clamp(hourValue, 0, 23), Math.Clamp(minuteValue, 0, 59))
            : null;
        var place = $"{IntakePrefecture} {IntakeCity}";
        // The item starts with an ID taken from the local clock. After a successful save, the
        // with-expression swaps in the stored CustomerId.
        var item = new CustomerListItem($"C-{System.DateTime.Now:HHmmssfff}", name, "", date, time, GenderLabel(gender), place, "未実行");

        // saveFailed keeps the failure message from being overwritten by the success message at
        // the end.
        var saveFailed = false;
        try
        {
            var detail = _createCustomer.ExecuteAsync(new CreateCustomerRequest(name, "", date, time, gender, place, "")).GetAwaiter().GetResult();
            item = item with { CustomerId = detail.CustomerId };
        }
        catch (Exception ex)
        {
            saveFailed = true; // 画面上は登録済みとして扱い、DB未接続でも一覧には載せる。
            StatusMessage = "DB保存に失敗したため一覧のみへ追加しました: " + ex.Message;
        }

        // The new customer goes to the top of both collections and becomes the selection whether
        // or not the save succeeded.
        Customers.Insert(0, item);
        GroupMembers.Insert(0, new SelectableMember(item));
        SelectedCustomer = item;
        if (!saveFailed)
        {
            StatusMessage = "顧客「" + name + "」を登録しました。";
        }
    }

    [RelayCommand(CanExecute = nameof(CanDeleteSelectedCustomer))]
    private void DeleteSelectedCustomer()
    {
        // The selection is copied to a local, so the dialog, the delete and the list removal all
        // act on the same customer.
        var target = SelectedCustomer;
        if (target is null)
        {
            return;
        }

        if (!_confirmationDialog.Confirm(
                "顧客の削除",
                "顧客「" + target.DisplayName + "」を削除します。\nこの顧客の鑑定履歴もすべて削除され、元に戻せません。\n\n削除してよろしいですか？"))
        {
            return;
        }

        try
        {
            // The stored delete must succeed before the in-memory lists change. On failure both
            // collections stay untouched.
            _deleteCustomer.ExecuteAsync(target.CustomerId).GetAwaiter().GetResult();
        }
        catch (Exception ex)
        {
            StatusMessage = "顧客の削除に失敗しました: " + ex.Message;
            return;
        }

        Customers.Remove(target);
        // Group members are separate wrappers, so they are matched by CustomerId rather than by
        // reference.
        var member = GroupMembers.FirstOrDefault(m => m.Customer.CustomerId == target.CustomerId);
        if (member is not null)
        {
            GroupMembers.Remove(member);
        }

        // The selection moves to the first remaining customer, or to null when none are left.
        SelectedCustomer = Customers.FirstOrDefault();
        StatusMessage = "顧客「" + target.DisplayName + "」を削除しました。";
    }

    private void SaveReadingSession(JyotishReading reading, string readingText)
    {
        if (SelectedCustomer is null)
        {
            return;
        }

        // The snapshot keeps birth data, name, theme and ruleset as JSON so
        // ReproduceReadingSession can later refill the intake form from it.
        var snapshot = new ReadingSnapshotDto(
            reading.Chart.BirthData.Year,
            reading.Chart.BirthData.Month,
            reading.Chart.BirthData.Day,
            reading.Chart.BirthData.Hour,
            reading.Chart.BirthData.Minute,
            reading.Chart.BirthData.PlaceName,
            DisplayNameOrGuest(),
            IntakeThemeText,
            SelectedRulesetId);
        var snapshotJson = System.Text.Json.JsonSerializer.Serialize(snapshot);

        // This call has no catch, so a storage failure reaches the caller and the history is not
        // refreshed. The date text is zero-padded, so 1985, 3 and 7 give 1985/03/07.
        _createReadingSession.ExecuteAsync(new CreateReadingSessionRequest(
            SelectedCustomer.CustomerId,
            SelectedRulesetId,
            IntakeThemeText,
            DisplayNameOrGuest(),
            $"{snapshot.Year}/{snapshot.Month:00}/{snapshot.Day:00}",
            IntakeGenderText,
            readingText,
            snapshotJson)).GetAwaiter().GetResult();
        // Reloads the history so the new session appears for the selected customer.
        RefreshReadingHistory();
    }

    private void RefreshReadingHistory()
    {
        // The list is cleared first, so it ends empty when there is no selection or the query
        // fails.
        ReadingHistory.Clear();
        if (SelectedCustomer is null)
        {
            return;
        }

        try
        {
            var sessions = _listReadingSessions.ExecuteAsync(SelectedCustomer.CustomerId, 50).GetAwaiter().GetResult();
            foreach (var session in sessions)
            {
                var info = "";
                try
                {
                    // A snapshot that fails to parse or comes back null leaves the info column
                    // empty. The row is still added.
                    var snap = System.Text.Json.JsonSerializer.Deserialize<ReadingSnapshotDto>(session.ChartSnapshotJson);
                    if (snap is not null)
                    {
                        info = $"{snap.Year}/{snap.Month:00}/{snap.Day:00} {snap.Hour:00}:{snap.Minute:00}　{snap.PlaceName}";
                    }
                }
                catch
                {
                    // 履歴行が古い形式でも一覧は壊さない。
                }

                // CreatedAt is shown in local time. The raw snapshot JSON and the reading text
                // stay on the row for later reproduction.
                ReadingHistory.Add(new ReadingSessionRow(
                    session.CreatedAt.ToLocalTime().ToString("yyyy/MM/dd HH:mm"),
                    session.Theme,
                    session.RuleSetId,
                    info,
                    session.ChartSnapshotJson,
                    session.ReadingText));
            }
        }
        catch
        {
            // DB未接続時は履歴なし。
        }
    }

    [RelayCommand]
    private void ReproduceReadingSession(ReadingSessionRow? row)
    {
        if (row is null || string.IsNullOrWhiteSpace(row.ChartSnapshotJson))
        {
            StatusMessage = "この鑑定履歴には再現できるデータがありません。";
            return;
        }

        try
        {
            var snap = System.Text.Json.JsonSerializer.Deserialize<ReadingSnapshotDto>(row.ChartSnapshotJson);
            if (snap is null)
            {
                StatusMessage = "鑑定履歴の形式を解釈できませんでした。";
                return;
            }

            // The intake fields are refilled as text. Prefecture and city change only when
            // ResolvePlaceFromSnapshot finds a match; otherwise the previous place stays.
            IntakeDisplayName = snap.DisplayName;
            IntakeThemeText = snap.Theme;
            IntakeYearText = snap.Year.ToString();
            IntakeMonthText = snap.Month.ToString();
            IntakeDayText = snap.Day.ToString();
            IntakeHourText = snap.Hour.ToString();
            IntakeMinuteText = snap.Minute.ToString();
            var place = ResolvePlaceFromSnapshot(snap.PlaceName);
            if (place is not null)
            {
                IntakePrefecture = place.Prefecture;
                IntakeCity = place.Name;
            }

            // The ruleset switches only if the catalog still has the snapshot's id. Otherwise the
            // chart is recalculated under the current ruleset.
            if (_rulesetCatalog.GetAll().Any(p => p.RulesetId == snap.RulesetId))
            {
                SelectedRulesetId = snap.RulesetId;
            }

            // If ExecuteCalculate throws, the catch reports it and the screen does not switch to
            // Chart.
            ExecuteCalculate();
            StatusMessage = "過去の鑑定を再現しました。";
            SelectedScreen = AppScreen.Chart;
        }
        catch (Exception ex)
        {
            StatusMessage = "鑑定履歴の再現でエラーが発生しました: " + ex.Message;
        }
    }

    [RelayCommand]
    private void RefreshCustomerAlerts()
    {
        BirthdayAlerts.Clear();

        var today = DateOnly.FromDateTime(System.DateTime.Today);
        foreach (var customer in Customers)
        {
            // 誕生日を「今年」に寄せて、今日からあと何日かを数える。
            // 2月29日生まれは閏年以外で2月28日に置く。
            var nextBirthday = new DateOnly(today.Year, customer.BirthDate.Month, System.Math.Min(customer.BirthDate.Day, System.DateTime.DaysInMonth(today.Year, customer.BirthDate.Month)));
            // A birthday already past rolls to next year. With today at 12/20 and a 1/5 birthday,
            // the target is next year's 1/5 and daysLeft is 16.
            if (nextBirthday < today)
            {
                nextBirthday = new DateOnly(today.Year + 1, customer.BirthDate.Month, System.Math.Min(customer.BirthDate.Day, System.DateTime.DaysInMonth(today.Year + 1, customer.BirthDate.Month)));
            }

            var daysLeft = nextBirthday.DayNumber - today.DayNumber;
            // A birthday today counts as 0 days. The window includes day 30 and excludes day 31.
            if (daysLeft is >= 0 and <= 30)
            {
                BirthdayAlerts.Add(new CustomerAlert(customer.DisplayName, $"{nextBirthday:M/d}（あと{daysLeft}日）", "誕生日"));
            }
        }

        AlertSummary = $"今後30日の誕生日 {BirthdayAlerts.Count} 件";
    }

    private void RefreshDashboardSummary()
    {
        // Counts come from the in-memory collections, so alerts must be refreshed first for the
        // birthday count to be current. Only appointments at or after now count as upcoming.
        DashboardSummaryText = $"顧客 {Customers.Count} 名　／　今後30日の誕生日 {BirthdayAlerts.Count} 件　／　" +
                               $"今後の予約 {Appointments.Count(a => a.ScheduledAt >= System.DateTimeOffset.Now)} 件　／　流派: {CurrentRuleset.DisplayName}";
    }

    [RelayCommand]
    private void AddAppointment()
    {
        // Parsing uses DateTime.TryParse with the current culture, so other date forms that
        // culture accepts also pass.
        if (!System.DateTime.TryParse(NewAppointmentDate, out var date))
        {
            StatusMessage = "予約日時は yyyy/MM/dd HH:mm 形式で入力してください。";
            return;
        }

        // A fee that does not parse stays 0, and the appointment is still created.
        int.TryParse(NewAppointmentFee, out var fee);
        // The name falls back first to the selected customer and then to 新規予約.
        var name = string.IsNullOrWhiteSpace(NewAppointmentName) ? SelectedCustomer?.DisplayName ?? "新規予約" : NewAppointmentName.Trim();
        try
        {
            // The parsed date has unspecified kind, so new DateTimeOffset(date) gives it the local
            // offset.
            var created = _createAppointment.ExecuteAsync(new CreateAppointmentRequest(
                name,
                new System.DateTimeOffset(date),
                fee,
                NewAppointmentTheme.Trim(),
                "予約",
                "")).GetAwaiter().GetResult();
            // The new appointment goes first and revenue is recomputed. Only the name field is
            // cleared, so date, fee and theme remain for the next entry.
            Appointments.Insert(0, created);
            RefreshRevenue();
            NewAppointmentName = "";
            StatusMessage = $"予約「{name}（{date:yyyy/MM/dd HH:mm}）」を登録しました。";
        }
        catch (Exception ex)
        {
            StatusMessage = "予約の登録に失敗しました: " + ex.Message;
        }
    }

    private void LoadPractice()
    {
        try
        {
            // Appointments is cleared only after initialization succeeds, so a failed init keeps
            // the old list. A failed listing leaves it empty.
            _initializePractice.ExecuteAsync().GetAwaiter().GetResult();
            Appointments.Clear();
            foreach (var a in _listAppointments.ExecuteAsync(50).GetAwaiter().GetResult())
            {
                Appointments.Add(a);
            }

            RefreshRevenue();
        }
        catch
        {
            // DB未接続時は予約一覧なし。
        }
    }

    private void RefreshRevenue()
    {
        try
        {
            // Either call failing replaces the summary text with the unavailable message.
            // MonthlyRevenue is cleared only after the summary call succeeds.
            var summary = _getRevenue.ExecuteAsync().GetAwaiter().GetResult();
            RevenueSummaryText = $"今月 {summary.MonthCount} 件 / 今月売上 {summary.MonthRevenue:N0} 円　｜　通算 {summary.TotalCount} 件 / {summary.TotalRevenue:N0} 円　｜　今後の予約 {summary.UpcomingCount} 件";

            MonthlyRevenue.Clear();
            foreach (var m in _getMonthlyRevenue.ExecuteAsync(12).GetAwaiter().GetResult())
            {
                MonthlyRevenue.Add(m);
            }
        }
        catch
        {
            RevenueSummaryText = "売上集計は利用できません（DB未接続）。";
        }
    }

    [RelayCommand]
    private void RunNakshatraLookup()
    {
        // Any parseable double is accepted; no range check runs before Resolve.
        if (!double.TryParse(NakshatraLookupDegreeText, out var longitude))
        {
            NakshatraLookupResult = "数値（0〜360度）を入力してください。";
            return;
        }

        var nakshatra = NakshatraLookup.Resolve(longitude, _master.NakshatraPadas);
        NakshatraLookupResult =
            $"第{nakshatra.Number}宿 {nakshatra.SanskritName}（{nakshatra.JapaneseKana}）　第{nakshatra.Pada}パダ　支配星: {JyotishGlossary.JapaneseName(nakshatra.RulingPlanet)}";
        // Also selects the same nakshatra and pada in the dictionary view.
        Dictionary.SelectNakshatra(nakshatra.Number, nakshatra.Pada);
    }

    [RelayCommand]
    private void ExportReadingJson()
    {
        if (LastReading is null)
        {
            JsonExportStatus = "命式計算後にエクスポートできます。";
            return;
        }

        try
        {
            var dir = System.IO.Path.Combine(
                System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments),
                "JyotishPro", "Exports");
            System.IO.Directory.CreateDirectory(dir);
            // Invalid file-name characters split the name and are rejoined with underscores, so
            // "A/B" becomes "A_B".
            var safeName = string.Join("_", DisplayNameOrGuest().Split(System.IO.Path.GetInvalidFileNameChars()));
            // The timestamp has one-second resolution, so two exports of the same name within one
            // second share a path.
            var path = System.IO.Path.Combine(dir, $"{safeName}_{System.DateTime.Now:yyyyMMdd_HHmmss}.json");

            // An anonymous object shapes the JSON. Each nakshatra is flattened to its number and
            // pada, and only formed yogas are listed, by name.
            var data = new
            {
                DisplayName = DisplayNameOrGuest(),
                LastReading.Chart.BirthData,
                Lagna = new { LastReading.Chart.AscendantRashi, LastReading.Chart.AscendantDegreeInRashi },
                Positions = LastReading.Positions.Select(p => new
                {
                    p.Graha,
                    p.Rashi,
                    p.DegreeInRashi,
                    Nakshatra = p.Nakshatra.Number,
                    p.Nakshatra.Pada,
                    p.IsRetrograde,
                    p.IsCombust
                }),
                YogasFormed = LastReading.Yogas.Where(y => y.IsFormed).Select(y => y.Name),
                LastReading.SadeSati,
                RulesetId = SelectedRulesetId
            };
            // WriteAllText replaces any existing file at the path. Any failure from creating the
            // folder to writing ends in the catch below.
            System.IO.File.WriteAllText(path, System.Text.Json.JsonSerializer.Serialize(
                data,
                new System.Text.Json.JsonSerializerOptions { WriteIndented = true }));
            JsonExportStatus = "JSONを書き出しました:\n" + path;
            StatusMessage = "鑑定結果JSONをエクスポートしました。";
        }
        catch (System.Exception ex)
        {
            JsonExportStatus = "エクスポートに失敗しました: " + ex.Message;
        }
    }

    /// <summary>
    /// Each screen maps to a fixed title except Compatibility, which shows the current
    /// compatibility ruleset label. Any value without a case falls back to ProductName.
    /// </summary>
    public string CurrentScreenTitle => SelectedScreen switch
    {
        AppScreen.FirstRun => "初回起動・自動診断",
        AppScreen.Activation => "手動認証（オフライン認証）",
        AppScreen.Dashboard => "ダッシュボード",
        AppScreen.Customers => "顧客管理",
        AppScreen.Intake => "鑑定入力・出生データ",
        AppScreen.Chart => "結果盤（D1＋D9）",
        AppScreen.Details => "詳細（品位・ドリシュティ・ヨーガ・分割図）",
        AppScreen.Dasha => "ダシャー人生年表",
        AppScreen.Fortune => "運勢（年運・月運・日運）",
        AppScreen.Comparison => "流派比較",
        AppScreen.Compatibility => CompatibilityRuleSetLabel,
        AppScreen.Group => "グループ相性",
        AppScreen.Editor => "鑑定文エディタ",
        AppScreen.Pdf => "PDF鑑定書作成",
        AppScreen.Practice => "予約・売上",
        AppScreen.Tools => "ツール・用語事典",
        AppScreen.RulesetSettings => "流派・設定",
        AppScreen.Master => "マスタ",
        AppScreen.Settings => "設定・バックアップ・ライセンス",
        AppScreen.Ai => "AIアシスタント（使い方・用語の案内）",
        AppScreen.LibraryViewer => "解説文庫ビューア",
        AppScreen.LiveCockpit => "ライブ鑑定コックピット",
        AppScreen.MailReadingPack => "メール鑑定パック",
        AppScreen.PresentationMode => "プレゼンモード",
        AppScreen.ThemeLifeMap => "テーマ別ライフマップ",
        AppScreen.ThemeWealth => "金運（テーマ別ライフマップ）",
        AppScreen.ThemeHealth => "健康・体調（テーマ別ライフマップ）",
        AppScreen.ThemeRelationship => "恋愛・結婚（テーマ別ライフマップ）",
        AppScreen.ThemeCareer => "仕事・転職（テーマ別ライフマップ）",
        AppScreen.ThemeMoving => "住まい・移動（テーマ別ライフマップ）",
        _ => ProductName
    };
}
