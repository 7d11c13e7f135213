namespace game
{
    /// <summary>
    /// The language a build ships in; GameControllerConfig.LangToDictionaryFileMap names its strings
    /// file.
    /// </summary>
    public enum BUILD_LANG
    {
        ENG,
        RUS,
        DCH
    }
}
