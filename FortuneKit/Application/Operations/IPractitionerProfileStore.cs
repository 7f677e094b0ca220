/*
 * Where the practitioner profile printed on reports is kept.
 */
namespace FortuneKit.Application.Operations;

/// <summary>鑑定者プロフィールの保存先。</summary>
public interface IPractitionerProfileStore
{
    PractitionerProfile Load();
    void Save(PractitionerProfile profile);
}
