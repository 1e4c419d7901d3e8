using System.Linq;

namespace GP
{
    /// <summary>
    /// Determines the type of block(s) to create in flora mode.
    /// </summary>
    public enum FloraType
    {
        /// <summary>
        /// Flora mode creates blocks of the chosen kind; the Penguin types pair with the Flora
        /// sprite states in ExpressionState.
        /// </summary>
        Watermelon, //strong, crunchy seeds
        Pumpkin, //spooky
        Skull, //friends with the spookier skeleton (used for catapult)
        Chest, //treasure
        Penguin, //arctic exploration - randomly helps you find treasure, but doesn't always hit it
        HeavenPenguin, //helps you find treasure from heaven, but finds little bits here and there and moreover, treasure of pleasure
        HeavenPenguinHalo, //blockade to find the treasure from heaven
        HeavenPenguinHarp, //soothes with pleasure, clean-up crew for the heaven penguin and moreover, treasure of pleasure
        Toad,
    }
}
