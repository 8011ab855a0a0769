/*
 * Holds one exception handler as start, end and handler labels plus a class name. It converts that
 * handler to and from a ".exception_handler" text line and to and from XML attributes. Both
 * filled-in constructors go through Define, and ToString writes the four values back in the same
 * order, separated by single spaces.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace RENSAREN.VALMELOR.LookingGlass
{
    [XmlType(TypeName = "ExceptionHandler")]
    public class ExceptionHandlerModel
    {
        /// <summary>
        /// Left empty for XmlSerializer, which fills the four properties through their setters.
        /// </summary>
        public ExceptionHandlerModel()
        { }

        /// <summary>
        /// Expects a whole split line: token 0 is skipped, and tokens 1 to 4 become the labels and
        /// the class name. For example, {".exception_handler", "L1", "L2", "L3", "Ex"} gives start
        /// L1, end L2, handler L3 and class Ex. Null, or any count other than five, throws
        /// ArgumentException.
        /// </summary>
        public ExceptionHandlerModel(String[] tokens)
        {
            if (tokens == null || tokens.Length != 5)
            {
                throw new ArgumentException("Number of tokens can not Define an exception handler model.");
            }

            Define(tokens[1], tokens[2], tokens[3], tokens[4]);
        }

        public ExceptionHandlerModel(String startLabel, String endLabel, String handlerLabel, String className)
        {
            Define(startLabel, endLabel, handlerLabel, className);
        }

        /// <summary>
        /// Produces the inverse of the token constructor's input, for example ".exception_handler
        /// L1 L2 L3 Ex".
        /// </summary>
        public override string ToString()
        {
            StringBuilder return_obj = new StringBuilder();
            return_obj.Append(".exception_handler ");
            return_obj.Append(StartLabel);
            return_obj.Append(" ");
            return_obj.Append(EndLabel);
            return_obj.Append(" ");
            return_obj.Append(HandlerLabel);
            return_obj.Append(" ");
            return_obj.Append(ClassName);
            
          
            return return_obj.ToString();
        }

        private void Define(String startLabel, String endLabel, String handlerLabel, String className)
        {
            this.startLabel = startLabel;
            this.endLabel = endLabel;
            this.handlerLabel = handlerLabel;
            this.className = className;
        }

        private string startLabel;
        [XmlAttribute(AttributeName = "start")]
        public string StartLabel
        {
            get { return startLabel; }
            set { startLabel = value; }
        }

        private string endLabel;
        [XmlAttribute(AttributeName = "end")]
        public string EndLabel
        {
            get { return endLabel; }
            set { endLabel = value; }
        }

        private string handlerLabel;
        [XmlAttribute(AttributeName = "handler")]
        public string HandlerLabel
        {
            get { return handlerLabel; }
            set { handlerLabel = value; }
        }

        private string className;
        [XmlAttribute(AttributeName = "class")]
        public string ClassName
        {
            get { return className; }
            set { className = value; }
        }
    }
}
