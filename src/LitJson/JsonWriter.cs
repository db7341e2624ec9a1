/*
 * Writes JSON text one token at a time to a TextWriter. A stack of WriterContext frames tracks
 * each open array or object; the bottom frame stands for the top level. Every write first calls
 * DoValidation to count the item and, when validation is on, check that it is allowed here.
 * PutNewline then adds any comma and newline, and Put writes the token with indentation. A
 * property name sets ExpectingValue, so the value that follows is not counted again, gets no comma
 * and gets no indentation.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;


namespace LitJson {
    public class JsonWriter {
        #region Fields
        /// <summary>
        /// Invariant culture, so numbers always use a dot as the decimal separator whatever the
        /// machine's locale.
        /// </summary>
        private static NumberFormatInfo number_format;

        /// <summary>
        /// Frame of the innermost open container, always the top of ctx_stack.
        /// </summary>
        private WriterContext context;
        private Stack<WriterContext> ctx_stack;
        /// <summary>
        /// Set when the outermost array or object closes; with validation on, any later write
        /// throws.
        /// </summary>
        private bool has_reached_end;
        private char[] hex_seq;
        private int indentation;
        private int indent_value;
        private StringBuilder inst_string_builder;
        private bool pretty_print;
        private bool validate;

        private TextWriter writer;
        #endregion


        #region Properties
        /// <summary>
        /// Rescales the current depth to the new step, e.g. indentation 8 at step 4 becomes 4 when
        /// the step is set to 2.
        /// </summary>
        public int IndentValue {
            get { return indent_value; }
            set {
                indentation = (indentation / indent_value) * value;
                indent_value = value;
            }
        }

        public bool PrettyPrint {
            get { return pretty_print; }
            set {  pretty_print = value;  }
        }

        public TextWriter TextWriter {
            get { return writer; }
        }

        public bool Validate {
            get { return validate; }
            set { validate = value; }
        }
        #endregion


        #region Constructors
        static JsonWriter() {
            number_format = NumberFormatInfo.InvariantInfo;
        }

        /// <summary>
        /// Writes into its own StringBuilder, so ToString returns the text written so far.
        /// </summary>
        public JsonWriter()
        {
            inst_string_builder = new StringBuilder ();
            writer = new StringWriter (inst_string_builder);

            Init ();
        }

        /// <summary>
        /// The given builder is reached only through the TextWriter; inst_string_builder stays
        /// null, so ToString returns an empty string.
        /// </summary>
        public JsonWriter(StringBuilder sb) : 
            this(new StringWriter (sb))
        {}

        public JsonWriter(TextWriter writer)
        {
            if (writer == null)
                throw new ArgumentNullException ("writer");

            this.writer = writer;

            Init ();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Counts the item in the current frame unless it is a property value, so a name and its
        /// value count once. Then, if validation is on, it checks the condition. E.g. writing 1
        /// right after a property name neither counts nor gets a comma.
        /// </summary>
        private void DoValidation (Condition cond)
        {
            if (! context.ExpectingValue)
                context.Count++;

            if (! validate)
                return;

            if (has_reached_end)
                throw new JsonException (
                    "A complete JSON symbol has already been written");

            switch (cond) {
            case Condition.InArray:
                if (! context.InArray)
                    throw new JsonException (
                        "Can't close an array here");
                break;

            case Condition.InObject:
                if (! context.InObject || context.ExpectingValue)
                    throw new JsonException (
                        "Can't close an object here");
                break;

            // Arrays and objects may not stand in an object's name position.
            case Condition.NotAProperty:
                if (context.InObject && ! context.ExpectingValue)
                    throw new JsonException (
                        "Expected a property");
                break;

            case Condition.Property:
                if (! context.InObject || context.ExpectingValue)
                    throw new JsonException (
                        "Can't add a property here");
                break;

            // A plain value is allowed in an array, after a property name, or at the top level.
            case Condition.Value:
                if (! context.InArray &&
                    (! context.InObject || ! context.ExpectingValue))
                    throw new JsonException (
                        "Can't add a value here");

                break;
            }
        }

        /// <summary>
        /// Defaults: step 4, compact output, validation on, and one top-level frame on the stack.
        /// </summary>
        private void Init ()
        {
            has_reached_end = false;
            hex_seq = new char[4];
            indentation = 0;
            indent_value = 4;
            pretty_print = false;
            validate = true;

            ctx_stack = new Stack<WriterContext> ();
            context = new WriterContext ();
            ctx_stack.Push (context);
        }

        /// <summary>
        /// Writes n as four uppercase hex digits, last digit first, e.g. 233 becomes 00E9.
        /// </summary>
        private static void IntToHex (int n, char[] hex)
        {
            int num;

            for (int i = 3; i >= 0; i--) {
                num = n % 16;

                if (num < 10)
                    hex[i] = (char) ('0' + num);
                else
                    hex[i] = (char) ('A' + (num - 10));

                n >>= 4;
            }
        }

        private void Indent ()
        {
            if (pretty_print)
                indentation += indent_value;
        }

        /// <summary>
        /// Indents only when not directly after a property name, so a value stays on the name's
        /// line.
        /// </summary>
        private void Put (string str)
        {
            if (pretty_print && ! context.ExpectingValue)
                for (int i = 0; i < indentation; i++)
                    writer.Write (' ');

            writer.Write (str);
        }

        private void PutNewline ()
        {
            PutNewline (true);
        }

        /// <summary>
        /// A comma goes before every item after the first in a container (Count &gt; 1). A value
        /// after its property name gets neither a comma nor a newline.
        /// </summary>
        private void PutNewline (bool add_comma)
        {
            if (add_comma && ! context.ExpectingValue &&
                context.Count > 1)
                writer.Write (',');


            if (pretty_print && ! context.ExpectingValue)
                writer.Write ('\n');
        }

        private void PutString (string str)
        {
            Put (String.Empty);

            writer.Write ('"');

            int n = str.Length;
            for (int i = 0; i < n; i++) {
                switch (str[i]) {
                case '\n':
                    writer.Write ("\\n");
                    continue;

                case '\r':
                    writer.Write ("\\r");
                    continue;

                case '\t':
                    writer.Write ("\\t");
                    continue;

                case '"':
                case '\\':
                    writer.Write ('\\');
                    writer.Write (str[i]);
                    continue;

                case '\f':
                    writer.Write ("\\f");
                    continue;

                case '\b':
                    writer.Write ("\\b");
                    continue;
                }

                if ((int) str[i] >= 32 && (int) str[i] <= 126) {
                    writer.Write (str[i]);
                    continue;
                }

                // Default, turn into a \uXXXX sequence
                IntToHex ((int) str[i], hex_seq);
                writer.Write ("\\u");
                writer.Write (hex_seq);
            }

            writer.Write ('"');
        }

        private void Unindent ()
        {
            if (pretty_print)
                indentation -= indent_value;
        }
        #endregion


        /// <summary>
        /// Empty when the writer was built around an external writer or builder.
        /// </summary>
        public override string ToString ()
        {
            if (inst_string_builder == null)
                return String.Empty;

            return inst_string_builder.ToString ();
        }

        /// <summary>
        /// Clears nesting state and this writer's own builder so it can write a new document;
        /// pretty print and indent settings are kept.
        /// </summary>
        public void Reset ()
        {
            has_reached_end = false;

            ctx_stack.Clear ();
            context = new WriterContext ();
            ctx_stack.Push (context);

            if (inst_string_builder != null)
                inst_string_builder.Remove (0, inst_string_builder.Length);
        }

        public void Write (bool boolean)
        {
            DoValidation (Condition.Value);
            PutNewline ();

            Put (boolean ? "true" : "false");

            context.ExpectingValue = false;
        }

        public void Write(decimal number)
        {
            DoValidation(Condition.Value);
            PutNewline();

            Put(Convert.ToString(number, number_format));

            context.ExpectingValue = false;
        }

        public void Write (double number)
        {
            DoValidation (Condition.Value);
            PutNewline ();

            Put (Convert.ToString (number, number_format));

            context.ExpectingValue = false;
        }

        public void Write (int number)
        {
            DoValidation (Condition.Value);
            PutNewline ();

            Put (Convert.ToString (number, number_format));

            context.ExpectingValue = false;
        }

        public void Write (long number)
        {
            DoValidation (Condition.Value);
            PutNewline ();

            Put (Convert.ToString (number, number_format));

            context.ExpectingValue = false;
        }
        
        public void Write (ulong number)
        {
            DoValidation (Condition.Value);
            PutNewline ();

            Put (Convert.ToString (number, number_format));

            context.ExpectingValue = false;
        }

        public void Write(float number)
        {
            DoValidation(Condition.Value);
            PutNewline();

            // The shortest text that reads back as the same float, e.g. "1E-38".
            Put(Convert.ToString(number, number_format));

            context.ExpectingValue = false;
        }

        /// <summary>
        /// A null string is written as the JSON literal null.
        /// </summary>
        public void Write (string str)
        {
            DoValidation (Condition.Value);
            PutNewline ();

            if (str == null)
                Put ("null");
            else
                PutString (str);

            context.ExpectingValue = false;
        }

        /// <summary>
        /// Closes the innermost array. Popping back to the top-level frame marks the document
        /// complete. Otherwise the parent becomes current again, and its ExpectingValue is cleared
        /// because the array was the value of any pending property.
        /// </summary>
        public void WriteArrayEnd ()
        {
            DoValidation (Condition.InArray);
            PutNewline (false);

            ctx_stack.Pop ();
            if (ctx_stack.Count == 1)
                has_reached_end = true;
            else {
                context = ctx_stack.Peek ();
                context.ExpectingValue = false;
            }

            Unindent ();
            Put ("]");
        }

        /// <summary>
        /// Validation and counting happen in the parent frame before the new frame is pushed, so
        /// the array counts as one item of its parent.
        /// </summary>
        public void WriteArrayStart ()
        {
            DoValidation (Condition.NotAProperty);
            PutNewline ();

            Put ("[");

            context = new WriterContext ();
            context.InArray = true;
            ctx_stack.Push (context);

            Indent ();
        }

        public void WriteObjectEnd ()
        {
            DoValidation (Condition.InObject);
            PutNewline (false);

            ctx_stack.Pop ();
            if (ctx_stack.Count == 1)
                has_reached_end = true;
            else {
                context = ctx_stack.Peek ();
                context.ExpectingValue = false;
            }

            Unindent ();
            Put ("}");
        }

        public void WriteObjectStart ()
        {
            DoValidation (Condition.NotAProperty);
            PutNewline ();

            Put ("{");

            context = new WriterContext ();
            context.InObject = true;
            ctx_stack.Push (context);

            Indent ();
        }

        /// <summary>
        /// Writes "name": and marks the frame as expecting a value, so the next write neither
        /// counts nor adds a comma.
        /// </summary>
        public void WritePropertyName (string property_name)
        {
            DoValidation (Condition.Property);
            PutNewline ();

            PutString (property_name);
            writer.Write (':');

            // Pretty print then pads with the current indentation and a space before the value.
            if (pretty_print) {
                // writer.Write is required for text formatting 
                // on derived classes, Put is to ignore the 
                // ExpectingValue 
                Put ("");                
                writer.Write (' ');
            }

            context.ExpectingValue = true;
        }

        #region Nested Classes
        /// <summary>
        /// Per-container state: items written so far, whether a property name awaits its value, and
        /// whether the container is an array or an object.
        /// </summary>
        internal class WriterContext {
            public int Count;
            public bool ExpectingValue;
            public bool InArray;
            public bool InObject;
        }
        #endregion
    }
}
