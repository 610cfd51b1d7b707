using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace XnaGraphicEngine.Helpers
{
    /// <summary>
    ///     包含鼠标按键区域选择与区域名称以及区域优先级的类
    /// </summary>
    class MouseButtonRect
    {
        /// <summary>
        ///     鼠标区域名称
        /// </summary>
        public string name;

        /// <summary>
        ///     鼠标按键区域
        /// </summary>
        public Rectangle rect;

        /// <summary>
        ///     鼠标区域选中优先级
        /// </summary>
        public int level;

        /// <summary>
        ///     构造方法，初始化名称属性
        /// </summary>
        public MouseButtonRect()
        {
            // The name starts as an empty string rather than null, while rect and level keep their
            // defaults: an empty rectangle and 0.
            name = "";
        }
    }
}
