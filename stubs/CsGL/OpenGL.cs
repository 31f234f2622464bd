// Stand-in for CsGL's OpenGL, GL, GLU and GLUT entry points, written from the calls that
// ProximityToolkitVisualization makes. Every call returns at once and draws nothing; the
// constants carry the standard OpenGL values.
namespace CsGL.OpenGL
{
    public abstract class OpenGL
    {
        public const uint GL_POINTS = 0x0;
        public const uint GL_LINE_LOOP = 0x2;
        public const uint GL_LINE_STRIP = 0x3;
        public const uint GL_TRIANGLES = 0x4;
        public const uint GL_TRIANGLE_STRIP = 0x5;
        public const uint GL_TRIANGLE_FAN = 0x6;
        public const uint GL_POLYGON = 0x9;
        public const uint GL_DEPTH_BUFFER_BIT = 0x0100;
        public const uint GL_LEQUAL = 0x0203;
        public const uint GL_DEPTH_TEST = 0x0B71;
        public const uint GL_LINE_STIPPLE = 0x0B24;
        public const uint GL_PERSPECTIVE_CORRECTION_HINT = 0x0C50;
        public const uint GL_TEXTURE_2D = 0x0DE1;
        public const uint GL_NICEST = 0x1102;
        public const uint GL_UNSIGNED_BYTE = 0x1401;
        public const uint GL_MODELVIEW = 0x1700;
        public const uint GL_PROJECTION = 0x1701;
        public const uint GL_RGBA = 0x1908;
        public const uint GL_SMOOTH = 0x1D01;
        public const uint GL_LINEAR = 0x2601;
        public const uint GL_TEXTURE_MIN_FILTER = 0x2801;
        public const uint GL_COLOR_BUFFER_BIT = 0x4000;
        public const uint GL_BGRA_EXT = 0x80E1;

        public static void glViewport(int x, int y, int width, int height) { }
        public static void glClear(uint mask) { }
        public static void glClearColor(float red, float green, float blue, float alpha) { }
        public static void glClearDepth(double depth) { }
        public static void glShadeModel(uint mode) { }
        public static void glEnable(uint cap) { }
        public static void glDisable(uint cap) { }
        public static void glDepthFunc(uint func) { }
        public static void glHint(uint target, uint mode) { }
        public static void glMatrixMode(uint mode) { }
        public static void glLoadIdentity() { }
        public static void glPushMatrix() { }
        public static void glPopMatrix() { }
        public static void glTranslated(double x, double y, double z) { }
        public static void glRotated(double angle, double x, double y, double z) { }
        public static void glScaled(double x, double y, double z) { }
        public static void glBindTexture(uint target, uint texture) { }
        public static void glTexImage2D(uint target, int level, int internalformat, int width, int height, int border,
            uint format, uint type, System.IntPtr pixels) { }
        public static void glTexParameteri(uint target, uint pname, int param) { }
        public static void glColor3ub(byte red, byte green, byte blue) { }
        public static void glPointSize(float size) { }
        public static void glLineWidth(float width) { }
        public static void glLineStipple(int factor, ushort pattern) { }
        public static void glBegin(uint mode) { }
        public static void glEnd() { }
        public static void glVertex2d(double x, double y) { }
        public static void glVertex3d(double x, double y, double z) { }
    }

    public abstract class GL : OpenGL
    {
        /// <summary>
        /// In this stub glGenTextures leaves the array as it was, unlike OpenGL, which writes n
        /// unused texture names into it.
        /// </summary>
        public static void glGenTextures(int n, uint[] textures) { }
        public static void glLoadMatrixd(double[] m) { }
        public static void glMultMatrixd(double[] m) { }
    }

    public abstract class GLU
    {
        public static void gluPerspective(double fovy, double aspect, double zNear, double zFar) { }
        public static void gluLookAt(double eyeX, double eyeY, double eyeZ, double centerX, double centerY, double centerZ,
            double upX, double upY, double upZ) { }
    }

    public abstract class GLUT
    {
        public static void glutWireSphere(double radius, int slices, int stacks) { }
        public static void glutSolidSphere(double radius, int slices, int stacks) { }
    }
}
