/*
 * Section kinds; SectionMobileViewModel.Type holds one of these values.
 */
namespace FenviTra.Poco.Enums
{
    public enum SectionType
    {
        Pdf,
        PdfCollection,
        ReloadingData,
        BulletGuide,
        CartridgeGuide,
        EmbeddedPdf
    }
}
