/*
 * The gender recorded for a customer. Unspecified is the default value; Other is what the
 * intake form gives for any text that is neither male nor female.
 */
namespace FortuneKit.Domain;

/// <summary>顧客の性別。</summary>
public enum Gender
{
    Unspecified,
    Male,
    Female,
    Other,
}
