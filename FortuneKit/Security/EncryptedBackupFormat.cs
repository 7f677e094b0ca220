/*
 * What marks a product's backup files: the tag written at the head of each file (also mixed into
 * the key) and the file extension.
 */
namespace FortuneKit.Security;

/// <summary>暗号化バックアップファイルの形式（識別タグと拡張子）。</summary>
public sealed record EncryptedBackupFormat(string Tag, string FileExtension);
