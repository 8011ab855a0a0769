/*
 * Loads and saves a ClassModel either by file path or through a caller-supplied Stream.
 */
namespace RENSAREN.VALMELOR.LookingGlass
{
    public interface IBCEngineIOContract
    {
        void SaveBinary(string path, ClassModel model);

        ClassModel LoadBinary(string path);

        void SaveStream(System.IO.Stream stream, ClassModel model);

        ClassModel LoadStream(System.IO.Stream stream);
    }
}
