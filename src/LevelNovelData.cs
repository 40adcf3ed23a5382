/**
 * Already defined on novel
 */
public class LevelNovelData
{
    public int level;
    /// <summary>
    /// Passed to handleWinFromTarget when the reached main target is clicked; winExtraScene does
    /// the same for the extra target.
    /// </summary>
    public string gotoLabel;
    public string winScene;
    /// <summary>
    /// TargetsUI uses each description both as a localization key and as its fallback text.
    /// </summary>
    public string winDescription;
    public string winExtraScene;
    public string winExtraDescription;
    /// <summary>
    /// Passed to finishLevel when the player gives up the level.
    /// </summary>
    public string looseScene;
    public string looseDescription;
    public string roundDescription;

    /// <summary>
    /// Copies each argument into the field of the same name without checking it, so nulls are kept
    /// as given.
    /// </summary>
    public LevelNovelData(
        int level,
        string gotoLabel,
        string winScene,
        string winDescription,
        string winExtraScene,
        string winExtraDescription,
        string looseScene,
        string looseDescription,
        string roundDescription
    )
    {
        this.level = level;
        this.gotoLabel = gotoLabel;
        this.winScene = winScene;
        this.winDescription = winDescription;
        this.winExtraScene = winExtraScene;
        this.winExtraDescription = winExtraDescription;
        this.looseScene = looseScene;
        this.looseDescription = looseDescription;
        this.roundDescription = roundDescription;
    }
}
