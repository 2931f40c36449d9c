namespace Telecontrol.Properties
{
    using System.Drawing;
    using System.Resources;

    internal class Resources
    {
        private static ResourceManager resourceMan = new ResourceManager("Telecontrol.Properties.Resources", typeof(Resources).Assembly);

        internal static Bitmap close
        {
            get { return (Bitmap)resourceMan.GetObject("close"); }
        }

        internal static Icon 移动授课
        {
            get { return (Icon)resourceMan.GetObject("移动授课"); }
        }

        internal static Bitmap 窗口最小化按钮
        {
            get { return (Bitmap)resourceMan.GetObject("窗口最小化按钮"); }
        }

        internal static Bitmap 服务端_下来条背景
        {
            get { return (Bitmap)resourceMan.GetObject("服务端_下来条背景"); }
        }

        internal static Bitmap 服务端_文本框背景
        {
            get { return (Bitmap)resourceMan.GetObject("服务端_文本框背景"); }
        }

        internal static Bitmap 服务端_下拉按钮
        {
            get { return (Bitmap)resourceMan.GetObject("服务端_下拉按钮"); }
        }
    }
}
