/*
 * Declares the game's fixed-value enumerations: crew behaviour states, possible endings, expiry
 * outcomes, the interface language, progress through three panels, sound volume groups and the
 * ship systems. Every member carries an explicit number, so inserting or reordering members leaves
 * the existing values unchanged.
 */
namespace CosmicIntern
{
    public enum CrewState
    {
        Panic = 0,
        Evacuating = 1,
        Boarded = 2,
        Returning = 3,
        Gone = 4,
        Following = 5,
    }

    public enum Ending
    {
        None = 0,
        Saved = 1,
        EveryoneEscaped = 2,
        CrewOnly = 3,
        CaptainOnly = 4,
        AllDead = 5,
    }

    public enum ExpiryOutcome
    {
        Lose = 0,
        LoseCargo = 1,
        CrewEvacuates = 2,
        DetachMainSection = 3,
    }

    public enum Language
    {
        Russian = 0,
        English = 1,
    }

    public enum ProgressState
    {
        /// <summary>
        /// Each of the three panels has an Active value followed by its Complete value, so the
        /// states run in play order ahead of Won and Lost.
        /// </summary>
        Panel1Active = 0,
        Panel1Complete = 1,
        Panel2Active = 2,
        Panel2Complete = 3,
        Panel3Active = 4,
        Panel3Complete = 5,
        Won = 6,
        Lost = 7,
    }

    public enum SoundCategory
    {
        Music = 0,
        Effects = 1,
    }

    /// <summary>
    /// Member names double as key suffixes, as in "state." + system; renaming a member
    /// changes which text key it looks up.
    /// </summary>
    public enum SystemId
    {
        Lights = 0,
        Gravity = 1,
        MainDoors = 2,
        FireSuppression = 3,
        Power = 4,
        Ventilation = 5,
        Cooling = 6,
        Acceleration = 7,
        EscapePods = 8,
        MainSectionDetach = 9,
        CargoJettison = 10,
        AbortSelfDestruct = 11,
    }
}
