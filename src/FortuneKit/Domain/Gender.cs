/*
 * Lists gender values with Unknown first, so default(Gender) is Unknown.
 */
namespace FortuneKit.Domain;

public enum Gender
{
    Unknown,
    Male,
    Female
}
