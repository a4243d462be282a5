/*
 * Values held in BulletRecord.ShootingApplications, where several may apply to one bullet.
 */
namespace FenviTra.Poco.Enums
{
    public enum ShootingApplicationType
    {
        TARGET,
        STEEL_PLATE,
        BULLET,
        CALIBRATION,
        VARMINT,
        SPELLS
    }
}
