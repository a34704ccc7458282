public enum Language
{
    /// <summary>
    /// NULL = -1 puts EN at 0, so every later language counts up from there.
    /// </summary>
    NULL = -1, // this should not have index 0 since it messes up the drop down boxes in inspector views.
    EN,
    IT,
    ES,
    FR,
    DE,
    RU,
    PT,
    TR,
    UA,
    PL,
    NL,
    PT_BR,
    CZ,
    SE,
    KG,
    HR,
    SL,
    MS,
    AF,
    CH_S, // Chinese - simpl
    CH_T, // Chinese - Traditional
    KR,
    HU,
    FI,
    NOR,
    SK,
    GR,
    RO,
    DK,
    JP,
    TH,
}
