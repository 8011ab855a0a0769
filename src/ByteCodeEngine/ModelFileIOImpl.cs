/*
 * Converts a ClassModel to and from class-file bytes, through either a file path or a caller's
 * stream. Saving writes the ClassEditor of a ClassBuilder, while loading fills a new ClassEditor
 * and returns a ClassDeconstructor's ClassModel.
 */
namespace RENSAREN.VALMELOR.LookingGlass.ByteCodeEngine
{
    public class ModelFileIOImpl : IBCEngineIOContract
    {

        public void SaveBinary(string path, ClassModel model)
        {
            // FileMode.Create makes the file or truncates an existing one, so older bytes never
            // trail the new output.
            using (Stream stream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                ClassBuilder cb = new ClassBuilder(model) { Debug = true };
                RENSAREN.VALMELOR.LookingGlass.Foundation.ClassEditor ce = cb.ClassEditor;
                ce.Output(stream);
            }
        }


        public ClassModel LoadBinary(string path)
        {
            ClassModel model = null;

            using (Stream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                RENSAREN.VALMELOR.LookingGlass.Foundation.ClassEditor ce =
                        new RENSAREN.VALMELOR.LookingGlass.Foundation.ClassEditor() { GenerateOpcodesOnInput = true };
                ce.Input(stream);

                // The deconstructor is built only after Input has read the stream into the editor.
                ClassDeconstructor cd = new ClassDeconstructor(ce);
                model = cd.ClassModel;
            }

            return model;
        }


        /// <summary>
        /// Unlike SaveBinary, this method does not dispose the stream, so the caller keeps
        /// ownership of it.
        /// </summary>
        public void SaveStream(Stream stream, ClassModel model)
        {
            ClassBuilder cb = new ClassBuilder(model) { Debug = true };
            RENSAREN.VALMELOR.LookingGlass.Foundation.ClassEditor ce = cb.ClassEditor;
            ce.Output(stream);
        }


        public ClassModel LoadStream(Stream stream)
        {

            RENSAREN.VALMELOR.LookingGlass.Foundation.ClassEditor ce =
                    new RENSAREN.VALMELOR.LookingGlass.Foundation.ClassEditor() { GenerateOpcodesOnInput = true };
            ce.Input(stream);

            ClassDeconstructor cd = new ClassDeconstructor(ce);

            return cd.ClassModel;
        }
    }
}
