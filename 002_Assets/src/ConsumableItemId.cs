/// <summary>
/// Numbers each consumable item explicitly from 0 to 11, with UNDEFINED as 0, so a
/// default-initialised value means no item.
/// </summary>
public enum ConsumableItemId
{
    UNDEFINED           = 0,

    BOOST_BAT1          = 1,
    BOOST_BAT2          = 2,

    BOOST_ROCKET1       = 3,
    BOOST_ROCKET2       = 4,

    BOOST_COIN_VALUE1   = 5,
    BOOST_COIN_VALUE2   = 6,

    BIG_FUEL_ORBS       = 7,

    INFLATED_DUCK       = 8,
    ANTI_GRAVITY_SUIT   = 9,
    COIN_MAGNET         = 10,
    BLACK_HOLE          = 11
}
