namespace Cutting.ProcessDatabase;

/// <summary>
/// Static access to the cut process database.
/// </summary>
public static class CutProcessDatabaseInterface
{
    /// <summary>
    /// Null until assigned. All callers share this one mutable reference.
    /// </summary>
    public static CutProcessDatabase Database;
}
