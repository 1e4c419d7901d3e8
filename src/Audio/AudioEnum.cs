/*=============================================================================
 * Description:    Contains possible audio playlist styles and sound IDs
/*===========================================================================*/
namespace GP.Audio
{
    /// <summary>
    /// Possible playlist styles to use
    /// </summary>
    public enum PlaylistStyle
    {
        /// <summary>
        /// Named styles roughly follow the section comments in SongID, but the two enums differ in
        /// count and order, so one cannot be cast to the other.
        /// </summary>
        Menus,
        Intro,
        Lighthearted_01,
        Lighthearted_02,
        Dark,
        Final,
        Finale
    }

    /// <summary>
    /// Possible sound IDs, so all sound resources can be accessed with ease
    /// </summary>
    public enum SoundItemID
    {
        /// <summary>
        /// Implicit values run from 0 in declaration order, and the grouping comments add no gaps,
        /// so inserting a sound inside a group renumbers every later ID.
        /// </summary>
        Alarm,                                  // A siren thing

        // Bomb
        BombRegen,
        BombPlace,

        // Weasel
        BlockIdle,
        BlockMarkerPop,
        BlockFly,
        BlockFear,
        BlockRope,

        // Score
        BlockScoreEffect,
        BlockScoreVoice,
        BlockScoreHighCombo,

        // Bullets
        CollisionWeak,
        CollisionMedium,
        CollisionStrong,

        // Disintegrator
        Disintegrate,
        Hiss,

        // Gatling
        Harp,
        BulletFire,
        Explosion,

        // Menu's
        MenuCancel,
        MenuError,
        MenuSelect,
        MenuMove,
        MenuLEDTick,

        // Medals
        MenuMedalAppear,

        // Ropes
        RopeAttach,                             // Sound when the rope is launched
        RopeStretch,                            // Sound when the rope is pulled and becomes tight
        RopeSnap,
        RopeRelease,

        // Music
        Silence,
        Wipeout,
        Failure,
        Hurry,
        HurryMore,

        // Water
        Splash,

        // Flippers
        FlipperDefault,
        FlipperFrogL,
        FlipperFrogR,
        FlipperMechL,
        FlipperMechR,
        FlipperCrank
    }

    /// <summary>
    /// Possible song IDs, grouped by the section of music they belong to.
    /// Do NOT change the order of the songs in the enum please!
    /// </summary>
    public enum SongID
    {
        // Industrial
        Chase,

        // Intro
        DanseMacabre,

        // Lighthearted 01
        FrostWaltz,

        // Lighthearted 02
        ImpendingBoom,
        Machinations,

        // Dark
        ProfessorPlantA,
        ProfessorPlantB,

        // Final
        SchemingWeasel,
        /// <summary>
        /// Maximum is a count sentinel equal to the number of songs (8); keep it last so it stays
        /// one past the final real song and any per-song array sized by it still fits.
        /// </summary>
        Maximum
    }
}
