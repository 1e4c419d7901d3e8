namespace GP
{
    /// <summary>
    /// Settings to post process images
    /// </summary>
    public enum ImagePostProcessSetting
    {
        None,
        Bloom,
        MotionBlur,
        BloomAndMotionBlur,
        /// <summary>
        /// Maximum is a count sentinel one past the last real setting, so a loop or modulo cycle
        /// over settings stops before it; keep it last when adding values.
        /// </summary>
        Maximum
    }

    /// <summary>
    /// Level Completion status
    /// </summary>
    public enum LevelCompletionStatus
    {
        /// <summary>
        /// Values are implicit from 0 in declaration order, so inserting or reordering here changes
        /// the integer any stored progress maps to.
        /// </summary>
        NotCompleted,
        Locked,
        Unlocked,
        Completed,
        Completed_Bronze,
        Completed_Silver,
        Completed_Gold
    }

    /// <summary>
    /// ID for all level messages
    /// </summary>
    public enum MessageID
    {
        /// <summary>
        /// Implicit values start at 0 in order, so a new message appended at the end keeps existing
        /// IDs stable while an insertion shifts every later one.
        /// </summary>
        Lesson1,
        Lesson2,
        Lesson3,
        Lesson4,
        Lesson5,
        Lesson6,
        Lesson7,
        Lesson8,
        IntroductionBomb,
        IntroductionRope,
        IntroductionPickup,
        IntroductionDisint,
        IntroductionNoDemolish,
        IntroductionFlora,
        NoDemolish
    }

    /// <summary>
    /// Possible materials
    /// </summary>
    public enum Material
    {
        /// <summary>
        /// Listed from Rubber to Lead, with each value's integer matching its position, so
        /// reordering changes what any stored integer means.
        /// </summary>
        Rubber,
        Wood,
        Brick,
        Stone,
        Steel,
        Lead
    }

    /// <summary>
    /// The type of weapon
    /// </summary>
    public enum WeaponType
    {
        /// <summary>
        /// These share names with PickupType but are a separate enum; Disint here pairs with
        /// Disintegrator there by name only, so keep the two lists aligned by hand when adding one.
        /// </summary>
        Bomb,
        Rope,
        Disint,
        Gatling,
        Slingshot
    }

    /// <summary>
    /// The type of pickup
    /// </summary>
    public enum PickupType
    {
        Bomb,
        Rope,
        Disintegrator,
        Gatling,
        Slingshot
    }

    /// <summary>
    /// Lighting setting
    /// </summary>
    public enum LightingStatus
    {
        Off,
        On,
        /// <summary>
        /// Maximum is the count of real settings (2), not a third lighting mode; keep it last.
        /// </summary>
        Maximum
    }

    /// <summary>
    /// Different ways a message box can transition onto the screen
    /// </summary>
    public enum MessageBoxTransitionEffect
    {
        Fade,
        Bounce
    }

    /// <summary>
    /// Used to track the status of the level (useful for scripting)
    /// </summary>
    public enum LevelStatus
    {
        Failed,
        Passed,
        Playing
    }

    /// <summary>
    /// The current state a screen is in (makes screen management easier)
    /// </summary>
    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        /// <summary>
        /// The trailing comma is allowed by C# and adds no member; there are four states, 0 to 3.
        /// </summary>
        Hidden,
    }

    /// <summary>
    /// Enum to determine which mouse button was pressed
    /// </summary>
    public enum MouseButtons
    {
        LeftButton,
        MiddleButton,
        RightButton,
        ExtraButton1,
        ExtraButton2,
    }

    /// <summary>
    /// What should the waypoint do when it gets to the end of the list?
    /// </summary>
    public enum WaypointEndBehaviour
    {
        /// <summary>
        /// When the waypoint gets to the end of the list of waypoints, start going back over the
        /// waypoints in reverse order to their creation.
        /// </summary>
        Reverse,

        /// <summary>
        /// When the waypoint gets to the end of the list of waypoints, go back to the start of
        /// the list and repeat the process until told otherwise.
        /// </summary>
        Wrap,

        /// <summary>
        /// When the waypoint gets to the end of the list of waypoints, move to where the waypoint
        /// was before it started making it's journey to the list of waypoints.
        /// </summary>
        Teleport,

        /// <summary>
        /// When the waypoint gets to the end of the list of waypoints, make it stop trying to achieve 
        /// it's waypointArrived position.
        /// </summary>
        OnceOnly,
    }

    /// <summary>
    /// What type of particle effect to create from the particle system manager
    /// </summary>
    public enum ParticleEffectType
    {
        BombPuff_01,
        Gold_01,
        GerbilSparks_01,
        Fuse_01,
        Firework_01,
        Firework_02,
        SmokePuff_02_Dark,
        SmokePuff_03,
        BulletSparks_01,
        ScoreSparks_01,
        ScoreSparks_02,
        Happy_Stars_01,
        Happy_Blend_01,
        Happy_Hearts_01,
        ScoreSparks_NoCamera_01,
        ScoreSparks_NoCamera_02,
        Disintegrator_02,
        Disintegrator_03,
        Watermelon_01,
        Watermelon_02,
        Pumpkin_01,
        Pumpkin_02,
        FloraGrey_02,
        RopeSnap_01,
        Snow_01,
        Ash_01,
        HellSmoke_03,
        MenuMedalGold_01,
        MenuMedalSilver_01,
        MenuMedalBronze_01,
        MenuPointer_01,
        MenuStars_01,
        MenuStarsRing_01,
        /// <summary>
        /// Maximum is a count sentinel (33 effects, 0 to 32) rather than an effect, so new effects
        /// go above it.
        /// </summary>
        Maximum
    }
}
