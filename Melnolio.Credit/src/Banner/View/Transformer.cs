/*
 * Defines the base for animations that swap a current UI element for a new one inside a parent
 * panel, and a helper that picks the animation direction. Callers fill in the container, both
 * elements, a direction, a duration and a Completed handler, then call Begin. Each subclass
 * supplies the starting and ending 3D plane projection for both elements. TowardFactory gives
 * directions either in a fixed cycle kept in its own counter or at random.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Melnolio.Credit.Banner.View
{
    //动画工厂.
    public class TransformFactory
    {
    }

    /// <summary>
    /// 动画基类.
    /// </summary>
    public abstract class Transformer
    {
        #region Inner Member.Properties

        /// <summary>
        /// 动画方向.
        /// </summary>
        public Toward TweenToward;

        /// <summary>
        ///  显示完成事件.
        /// </summary>
        public EventHandler<EventArgs> Completed;

        /// <summary>
        /// 动画作用的父容器.
        /// </summary>
        public Panel Container = null;

        /// <summary>
        /// 动画持续时间.
        /// </summary>
        public Duration TweenDuring = TimeSpan.FromSeconds(1);

        /// <summary>
        /// 当前控件.
        /// </summary>
        private UIElement curElement;
        public UIElement CurElement
        {
            get { return curElement; }
            set { curElement = value; }
        }
        /// <summary>
        /// 替代控件.
        /// </summary>
        private UIElement newElement;
        public UIElement NewElement
        {
            get { return newElement; }
            set { newElement = value; }
        }
        #endregion

        #region Inner Methods

        /// <summary>
        /// 开始动画.
        /// </summary>
        public abstract void Begin();

        /// <summary>
        /// 完成.
        /// </summary>
        /// <param name="e"></param>
        protected void CompletedHandler(EventArgs e)
        {
            // Raises Completed with this transformer as the sender, so every handler receives the
            // instance that finished.
            Completed(this, e);
        }

        #region 3D 投影设置.

        /// <summary>
        /// There are four projections: the start and end positions of the current element and of
        /// the new element. Each subclass defines them, and they set the 3D path of its transition.
        /// </summary>
        public abstract PlaneProjection GetFromProjection_Cur();

        public abstract PlaneProjection GetToProjection_Cur();

        public abstract PlaneProjection GetFromProjection_New();

        public abstract PlaneProjection GetToProjection_New();

        #endregion

        #endregion
    }

    /// <summary>
    /// Each instance keeps its own counter, so separate factories cycle independently of each
    /// other.
    /// </summary>
    public class TowardFactory
    {
        /// <summary>
        /// 方向索引
        /// </summary>
        int index = 0;

        public Toward CreateLRUD()
        {
            // The counter is raised before it is read. Successive calls on one instance give index
            // 1, 2, 3, 4, which yields UP, RIGHT, DOWN, LEFT, and the cycle then repeats.
            index++;

            Toward t = Toward.RIGHT;

            // After int.MaxValue calls the counter wraps to a negative number. The remainder is
            // then negative, so the default case returns RIGHT.
            switch (index%4)
            {
                case 0:
                    t = Toward.LEFT;
                    break;
                case 1:
                    t = Toward.UP;
                    break;
                case 2:
                    t = Toward.RIGHT;
                    break;
                case 3:
                    t = Toward.DOWN; 
                    break;
                default:
                    t =Toward.RIGHT;
                    break;
                  
            }

            return t;
        }

        /// <summary>
        /// 随机.
        /// </summary>
        /// <returns></returns>
        public Toward CreateRandom()
        {
            Random rd = new Random();
            // Next(4) returns 0 to 3. It uses the same mapping as CreateLRUD, so the default
            // branch is never reached.
            int result = rd.Next(4);

            Toward t = Toward.RIGHT;

            switch (result)
            {
                case 0:
                    t = Toward.LEFT;
                    break;
                case 1:
                    t = Toward.UP;
                    break;
                case 2:
                    t = Toward.RIGHT;
                    break;
                case 3:
                    t = Toward.DOWN;
                    break;
                default:
                    t = Toward.RIGHT;
                    break;

            }

            return t;
        }

    }
}
