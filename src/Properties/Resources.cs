/*
 * Loads the embedded setup.png on first use and then keeps returning the same Bitmap.
 * GetManifestResourceStream returns null if the name does not match the assembly's resource name
 * exactly.
 */
using System.Drawing;

namespace Inst.Properties
{
    /// <summary>
    /// 程序的资源：嵌入的图片
    /// </summary>
    internal static class Resources
    {
        private static Bitmap s_setup;

        /// <summary>
        /// 向导左侧的图片（空白占位图）
        /// </summary>
        internal static Bitmap setup
        {
            get
            {
                if (s_setup == null)
                {
                    s_setup = new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("Inst.Properties.setup.png"));
                }
                return s_setup;
            }
        }
    }
}
