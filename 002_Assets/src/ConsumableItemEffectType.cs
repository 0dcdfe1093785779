public enum ConsumableItemEffectType
{
    Undefined = 0,

    //Wing bat
    BatPower,

    //Jetpack
    JetpackPower,

    //Coins
    CoinValue,

    //Fuel orbs
    FuelOrbSize = 4,
    FuelOrbFuelQuantity = 8,

    //Physics
    Gravity = 5,
    MagnetRadius = 6,
    BoostingAngularVelocity = 7
}
