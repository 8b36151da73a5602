/*
 * Reads an ASCII PLY model line by line through a state machine and returns its triangles as a
 * flat PositionNormalVertex array, with three entries per face taken from the vertex list by
 * index. The header must open with "ply" and "format ascii 1.0". It must declare one vertex
 * element with float properties x, y, z, nx, ny, nz and one face element with a single index-list
 * property, in either order. The body gives all vertex lines followed by all face lines.
 * ParseModel never resets the state and counts held in fields, so an instance parses one stream.
 */
using System;
using System.Globalization;
using System.IO;

using SlimDX;
using SlimDX.Direct3D9;

using VALRADOR.Windows.DirectX.Direct3D9;

namespace VALRADOR.Windows.DirectX.Models {
    public class PLYParser : IModelParser {

        /// <summary>
        /// PLY Parser state.
        /// </summary>
        protected enum ParserState {
            BEGIN = 0,
            READY_FOR_HEADER = 1,
            /// <summary>
            /// HEADER expects an element line. The two HEADER_*_ELEMENT states then check that
            /// element's property lines, and the READ_* states consume body lines.
            /// </summary>
            HEADER = 2,
            HEADER_VERTICIES_ELEMENT = 3,
            HEADER_FACES_ELEMENT = 4,
            READ_VERTICES_ELEMENT = 5,
            READ_FACES_ELEMENT = 6
        }

        protected ParserState state;
        /// <summary>
        /// Body lines still to read for the element in progress; the slot being filled is the
        /// element count minus this value.
        /// </summary>
        protected int remainingElements;

        // Vertex and Face Counts
        protected int vertexCount;
        protected int faceCount;

        public PLYParser() {
            this.state = ParserState.BEGIN;
            this.remainingElements = 0;
            // -1 means the element has not been declared yet; the header states test it to reject
            // a second declaration, or an end_header with one element missing.
            this.vertexCount = -1;
            this.faceCount = -1;
        }

        /// <summary>
        /// Static method that retrieves the next line in the stream that is not empty or a comment.
        /// </summary>
        /// <param name="reader">text reader</param>
        /// <returns>next line</returns>
        protected static string nextLine(TextReader reader) {
            // The seed value makes the loop read at least once. Lines starting with "comment"
            // (case-sensitive) and empty lines are skipped, but whitespace-only lines are
            // returned. Null means the stream has ended.
            string line = "comment";
            while(line != null && (line.StartsWith("comment") || line == "")) {
                line = reader.ReadLine();
            }
            return line;
        }

        public Array ParseModel(VertexFormat format, TextReader reader) {
            string line = nextLine(reader);
            string[] info;

            // Check for pointer to format string
            if(format != (VertexFormat.Position | VertexFormat.Normal)) {
                throw new NotSupportedException("Only PositionNormal vertex formats are currently supported.");
            }

            int vInd;
            // Property names in the only order the vertex element may list them.
            string[] ply_vertexprop_labels = new string[] { "x", "y", "z", "nx", "ny", "nz" };
            PositionNormalVertex[] temp_verticies = null;
            PositionNormalVertex[] face_data = null;

            // Each pass handles one line, and the next line is read at the bottom of the loop.
            // Some cases read lines themselves or use continue to hand the current line to another
            // state.
            while(line != null) {
                switch(state) {
                    case ParserState.BEGIN:
                        // Check to make sure this is a PLY stream
                        if(line != "ply") {
                            throw new FormatException("Invalid PLY stream.");
                        }
                        state = ParserState.READY_FOR_HEADER;
                        break;
                    case ParserState.READY_FOR_HEADER:

                        // Check to make sure this is ASCII format
                        if(line != "format ascii 1.0") {
                            throw new FormatException("Invalid PLY stream format.");
                        }
                        state = ParserState.HEADER;
                        break;
                    case ParserState.HEADER:
                        // Only this state lowercases the line. The count is the last
                        // space-separated token, so "element vertex 8" gives 8, and the vertex
                        // array is sized from it at once.
                        if(line.ToLower().StartsWith("element vertex")) {
                            info = line.Split(' ');
                            try {
                                vertexCount = int.Parse(info[info.Length - 1]);
                            }
                            catch(Exception e) {
                                throw new FormatException("Invalid PLY stream header", e);
                            }
                            temp_verticies = new PositionNormalVertex[vertexCount];

                            state = ParserState.HEADER_VERTICIES_ELEMENT;
                        }
                        else if(line.ToLower().StartsWith("element face")) {
                            info = line.Split(' ');

                            // Get the number of faces from the line
                            try {
                                faceCount = int.Parse(info[info.Length - 1]);
                            }
                            catch(Exception e) {
                                throw new FormatException("Invalid PLY stream header", e);
                            }
                            // Three slots per triangle, so 12 faces give 36 entries.
                            face_data = new PositionNormalVertex[faceCount * 3];
                            state = ParserState.HEADER_FACES_ELEMENT;
                        }
                        else {
                            throw new FormatException("Invalid PLY stream header.");
                        }
                        break;
                    case ParserState.HEADER_VERTICIES_ELEMENT:
                        
                        // Check PLY element.  It must be PositionNormal
                        foreach(string s in ply_vertexprop_labels) {
                            if(line != ("property float " + s)) {
                                // Unsupported Element
                                throw new FormatException("Unsupported PLY vertex format.");
                            }
                            line = nextLine(reader);
                        }

                        if(line == null) {
                            throw new FormatException("Invalid PLY header.");
                        }
                        else if(line.StartsWith("element face")) {
                            // A face element after the vertex element is allowed only if faces are
                            // still undeclared. continue skips the read at the loop bottom, so
                            // HEADER parses this same line.
                            if(faceCount != -1) {
                                throw new FormatException("Invalid PLY header.");
                            }
                            else {
                                state = ParserState.HEADER;
                                continue;
                            }
                        }
                        else if(line.StartsWith("end_header")) {
                            // end_header needs both elements, so a file without a face element is
                            // rejected here.
                            if(faceCount == -1) {
                                throw new FormatException("Invalid PLY header.");
                            }
                            else {
                                // The body always starts with vertices, whatever order the header
                                // declared the elements in.
                                state = ParserState.READ_VERTICES_ELEMENT;
                                remainingElements = vertexCount;
                            }
                        }
                        else {
                            throw new FormatException("Invalid PLY header.");
                        }
                        break;
                    case ParserState.HEADER_FACES_ELEMENT:
                        
                        // If this format is not supported, an exception will be thrown.
                        if(line != "property list uchar uint vertex_indices" && line != "property list uchar uint vertex_index") {
                            throw new FormatException("Invalid PLY header.");
                        }

                        line = nextLine(reader);
                        if(line == null) {
                            throw new FormatException("Invalid PLY header.");
                        }
                        else if(line.StartsWith("element vertex")) {
                            if(vertexCount != -1) {
                                throw new FormatException("Invalid PLY header.");
                            }
                            else {
                                state = ParserState.HEADER;
                                continue;
                            }
                        }
                        else if(line.StartsWith("end_header")) {
                            if(vertexCount == -1) {
                                throw new FormatException("Invalid PLY header.");
                            }
                            else {
                                state = ParserState.READ_VERTICES_ELEMENT;
                                remainingElements = vertexCount;
                            }
                        }
                        else {
                            throw new FormatException("Invalid PLY header.");
                        }
                        break;

                    case ParserState.READ_VERTICES_ELEMENT:

                        // Parse the Vertex
                        info = line.Split(' ');
                        // Splitting on single spaces means doubled or trailing spaces add tokens
                        // and fail this count.
                        if(info.Length != 6) {
                            throw new FormatException("Invalid PLY vertex");
                        }

                        try {
                            // The post-decrement takes the slot before counting down: with 8
                            // vertices, the first line sees remainingElements 8, fills slot 0 and
                            // leaves 7. InvariantCulture keeps '.' as the decimal point on any
                            // machine locale.
                            temp_verticies[vertexCount - remainingElements--] = new PositionNormalVertex {
                                x = float.Parse(info[0], CultureInfo.InvariantCulture),
                                y = float.Parse(info[1], CultureInfo.InvariantCulture),
                                z = float.Parse(info[2], CultureInfo.InvariantCulture),
                                nx = float.Parse(info[3], CultureInfo.InvariantCulture),
                                ny = float.Parse(info[4], CultureInfo.InvariantCulture),
                                nz = float.Parse(info[5], CultureInfo.InvariantCulture)
                            };
                        }
                        catch(Exception e) {
                            throw new FormatException("Invalid PLY vertex", e);
                        }

                        // See if we are done, if so set the state to the READ_FACES_ELEMENT State
                        if(remainingElements == 0 && faceCount > 0) {
                            remainingElements = faceCount;
                            state = ParserState.READ_FACES_ELEMENT;
                        }

                        break;
                    case ParserState.READ_FACES_ELEMENT:
                        
                        // Parse the Face
                        info = line.Split(' ');
                        // Only triangles are accepted: a leading count of 3 and exactly three
                        // indices.
                        if(info.Length != 4 || info[0] != "3") {
                            throw new FormatException("Invalid PLY face");
                        }

                        try {
                            // Vet Indicies
                            vInd = (faceCount - remainingElements--)*3;
                            int n;

                            n = int.Parse(info[1]);
                            // Only the upper bound is tested here; a negative index fails at the
                            // array access. Either way, the catch below rethrows as "Invalid PLY
                            // face" with the original as inner exception.
                            if(n >= vertexCount) {
                                throw new FormatException("Invalid PLY vertex index.");
                            }
                            face_data[vInd] = temp_verticies[n];

                            n = int.Parse(info[2]);
                            if(n >= vertexCount) {
                                throw new FormatException("Invalid PLY vertex index.");
                            }
                            face_data[vInd + 1] = temp_verticies[n];

                            n = int.Parse(info[3]);
                            if(n >= vertexCount) {
                                throw new FormatException("Invalid PLY vertex index.");
                            }
                            face_data[vInd + 2] = temp_verticies[n];
                        }
                        catch(Exception e) {
                            throw new FormatException("Invalid PLY face", e);
                        }

                        // See if we are done, if so we should just exit the loop as there is nothing else to read.
                        if(remainingElements == 0) {
                            // Returns as soon as the last face is stored, leaving any later lines
                            // unread.
                            return face_data;
                        }

                        break;
                }
                line = nextLine(reader);
            }

            // Reached only if the stream ends first. face_data is returned as filled so far, or
            // null if no face element was declared.
            return face_data;
        }
    }
}
