// Stand-in for the OCRSpaceHelper library (not served by any registry): the language members the program names.
namespace OCRSpaceHelper
{
    public enum OCRSpaceLanguages
    {
        eng,
        chs,
        cht,
        ce,
        dan,
        dut,
        fin,
        fre,
        ger,
        gre,
        hun,
        kor,
        ita,
        jpn,
        nor,
        pol,
        por,
        rus,
        spa,
        swe,
        tur
    }
}
