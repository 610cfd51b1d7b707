/*
 * Keeps a graphics device, a width, a height and an effect, all set once by its constructor.
 */
using Microsoft.Xna.Framework.Graphics;

namespace XnaGraphicEngine.Helpers
{
    /// <summary>
    /// 2D线条管理类, 保存绘制线条所需的设备、屏幕大小与效果
    /// </summary>
    class LineManager2D
    {
        private GraphicsDevice device;
        private int width;
        private int height;
        private Effect effect;

        /// <summary>
        /// Arguments are stored exactly as passed, with no null or range check.
        /// </summary>
        public LineManager2D(GraphicsDevice inDevice, int inWidth, int inHeight, Effect inEffect)
        {
            device = inDevice;
            width = inWidth;
            height = inHeight;
            effect = inEffect;
        }
    }
}
