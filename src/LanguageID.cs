/// <summary>
/// The languages, in order; each value's number picks a text column of Localization.tsv.
/// </summary>
public enum LanguageID
{
    EN,
    RU
}
