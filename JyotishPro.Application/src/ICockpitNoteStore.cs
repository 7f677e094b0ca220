/*
 * Contract for the per-customer consultation notes written during a live reading.
 */
namespace JyotishPro.Application.Operations;

/// <summary>顧客ごとの鑑定メモの保存先。</summary>
public interface ICockpitNoteStore
{
    IReadOnlyList<CockpitNoteEntry> Load(string customerId);
    void Append(string customerId, CockpitNoteEntry entry);
    void Update(string customerId, CockpitNoteEntry entry);
    void Delete(string customerId, string entryId);
    void DeleteAll(string customerId);
}
