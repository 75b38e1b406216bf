/*
 * Plays a cube-turn transition between two elements in a container. The current element rotates
 * away about one edge while the new one rotates in about the opposite edge, and each also slides
 * by the container's width or height. The four Get...Projection overrides build start and end
 * PlaneProjections from TweenToward and the container's actual size. Begin then animates offsets
 * and rotations from the start values to the end values in one Storyboard and reports the end
 * through CompletedHandler. A TweenToward outside the four handled directions leaves every
 * projection at its defaults, so nothing moves.
 */
using System;
using System.ComponentModel;
using Melnolio.Credit.Common;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media;
using Melnolio.Credit.Banner.Model;
using System.Windows.Resources;
using Microsoft.Phone.Controls;

namespace Melnolio.Credit.Banner.View
{
    public class CubicTransformer : Transformer
    {
        /// <summary>
        /// Sets both start poses, adds NewElement to Container and runs one Storyboard of eight
        /// animations, two offsets and two rotations per element. Only the axes of the chosen
        /// direction actually change; the others run from 0 to 0.
        /// </summary>
        public override void Begin()
        {
            // Without all three elements there is nothing to animate, and the method returns
            // without raising CompletedHandler.
            if (CurElement == null || NewElement == null || Container == null) { return; }
            Storyboard story = new Storyboard();

            // The end projections serve only as sources of target numbers. Their centres of
            // rotation are never animated, so each element keeps the pivot from its start
            // projection, which the getters make equal to the end pivot.
            PlaneProjection fromPro_Cur = GetFromProjection_Cur();
            PlaneProjection toPro_Cur = GetToProjection_Cur();

            PlaneProjection fromPro_New = GetFromProjection_New();
            PlaneProjection toPro_New = GetToProjection_New();


            // Only To is set, so each animation starts from the property's current value. That
            // value is the start projection assigned below, before story.Begin runs.
            DoubleAnimation anGlobalOffsetX_cur = new DoubleAnimation() { To = toPro_Cur.GlobalOffsetX };
            DoubleAnimation anGlobalOffsetY_cur = new DoubleAnimation() { To = toPro_Cur.GlobalOffsetY };
            DoubleAnimation anRotationX_cur = new DoubleAnimation() { To = toPro_Cur.RotationX };
            DoubleAnimation anRotationY_cur = new DoubleAnimation() { To = toPro_Cur.RotationY };

            DoubleAnimation anGlobalOffsetX_new = new DoubleAnimation() { To = toPro_New.GlobalOffsetX };
            DoubleAnimation anGlobalOffsetY_new = new DoubleAnimation() { To = toPro_New.GlobalOffsetY };
            DoubleAnimation anRotationX_new = new DoubleAnimation() { To = toPro_New.RotationX };
            DoubleAnimation anRotationY_new = new DoubleAnimation() { To = toPro_New.RotationY };

            // Order among the children does not matter; none sets BeginTime, so all eight start
            // together.
            story.Children.Add(anGlobalOffsetX_cur);
            story.Children.Add(anGlobalOffsetX_new);
            story.Children.Add(anGlobalOffsetY_cur);
            story.Children.Add(anGlobalOffsetY_new);
            story.Children.Add(anRotationX_cur);
            story.Children.Add(anRotationX_new);
            story.Children.Add(anRotationY_cur);
            story.Children.Add(anRotationY_new);

            // Must come before SetTarget, because the targets are read back from the elements'
            // Projection properties. These start projection objects are the ones the storyboard
            // drives.
            CurElement.Projection = fromPro_Cur;
            NewElement.Projection = fromPro_New;

            Storyboard.SetTarget(anGlobalOffsetX_cur, CurElement.Projection);
            Storyboard.SetTargetProperty(anGlobalOffsetX_cur, new PropertyPath("GlobalOffsetX"));

            Storyboard.SetTarget(anGlobalOffsetX_new, NewElement.Projection);
            Storyboard.SetTargetProperty(anGlobalOffsetX_new, new PropertyPath("GlobalOffsetX"));

            Storyboard.SetTarget(anGlobalOffsetY_cur, CurElement.Projection);
            Storyboard.SetTargetProperty(anGlobalOffsetY_cur, new PropertyPath("GlobalOffsetY"));

            Storyboard.SetTarget(anGlobalOffsetY_new, NewElement.Projection);
            Storyboard.SetTargetProperty(anGlobalOffsetY_new, new PropertyPath("GlobalOffsetY"));

            Storyboard.SetTarget(anRotationX_cur, CurElement.Projection);
            Storyboard.SetTargetProperty(anRotationX_cur, new PropertyPath("RotationX"));

            Storyboard.SetTarget(anRotationX_new, NewElement.Projection);
            Storyboard.SetTargetProperty(anRotationX_new, new PropertyPath("RotationX"));

            Storyboard.SetTarget(anRotationY_cur, CurElement.Projection);
            Storyboard.SetTargetProperty(anRotationY_cur, new PropertyPath("RotationY"));

            Storyboard.SetTarget(anRotationY_new, NewElement.Projection);
            Storyboard.SetTargetProperty(anRotationY_new, new PropertyPath("RotationY"));

            // NewElement is added after its start projection is set, so it first renders already
            // turned and offset. Adding an element that already has a parent throws, so NewElement
            // must not be in another container.
            Container.Children.Add(NewElement);


            // On completion NewElement gets the end projection as a separate object that the
            // storyboard does not target, so its resting pose no longer depends on the animated
            // one. CurElement keeps its turned-away projection.
            story.Completed += delegate(object obj, EventArgs e)
            {
                NewElement.Projection = toPro_New;
                CompletedHandler(e);
            };

            story.Begin();
        }


        /// <summary>
        /// Start pose of the current element: flat and unmoved, pivoting on the edge that leads
        /// away. For example, turning LEFT uses the right edge (CenterOfRotationX 1).
        /// </summary>
        public override PlaneProjection GetFromProjection_Cur()
        {
            PlaneProjection pro_cur = new PlaneProjection();
            // LEFT and RIGHT set only the X pivot with GlobalOffsetX and RotationY, and UP and
            // DOWN set only the Y pivot with GlobalOffsetY and RotationX. The other axis keeps
            // PlaneProjection's defaults of offset 0 and rotation 0.
            switch (TweenToward)
            {
                case Toward.LEFT:
                    pro_cur.CenterOfRotationX = 1;
                    pro_cur.GlobalOffsetX = 0;
                    pro_cur.RotationY = 0;
                    break;
                case Toward.RIGHT:
                    pro_cur.CenterOfRotationX = 0;
                    pro_cur.GlobalOffsetX = 0;
                    pro_cur.RotationY = 0;
                    break;
                case Toward.UP:
                    pro_cur.CenterOfRotationY = 1;
                    pro_cur.GlobalOffsetY = 0;
                    pro_cur.RotationX = 0;
                    break;
                case Toward.DOWN:
                    pro_cur.CenterOfRotationY = 0;
                    pro_cur.GlobalOffsetY = 0;
                    pro_cur.RotationX = 0;
                    break;
            }
            return pro_cur;
        }

        /// <summary>
        /// Start pose of the new element: shifted a full container size to the far side and turned
        /// 90 degrees about its near edge. For LEFT in a 480-wide container this gives offset 480,
        /// RotationY -90 and a pivot at its left edge, so the element waits edge-on just beyond the
        /// right side.
        /// </summary>
        public override PlaneProjection GetFromProjection_New()
        {
            PlaneProjection pro = new PlaneProjection();
            switch (TweenToward)
            {
                case Toward.LEFT:
                    pro.CenterOfRotationX = 0;
                    pro.GlobalOffsetX = Container.ActualWidth;
                    pro.RotationY = -90;
                    break;
                case Toward.RIGHT:
                    pro.CenterOfRotationX = 1;
                    pro.GlobalOffsetX = -Container.ActualWidth;
                    pro.RotationY = 90;
                    break;
                case Toward.UP:
                    pro.CenterOfRotationY = 0;
                    pro.GlobalOffsetY = Container.ActualHeight;
                    // For UP the new element starts a full height below, turned 90 degrees about
                    // its top edge (CenterOfRotationY 0).
                    pro.RotationX = 90;
                    break;
                case Toward.DOWN:
                    pro.CenterOfRotationY = 1;
                    pro.GlobalOffsetY = -Container.ActualHeight;
                    pro.RotationX = -90;
                    break;
            }
            return pro;
        }

        /// <summary>
        /// End pose of the current element, mirroring the new element's start. For LEFT with width
        /// 480 this is offset -480 and RotationY 90 about its right edge, so the element ends
        /// edge-on just past the left side. ActualWidth and ActualHeight are 0 before layout, which
        /// leaves only the rotation.
        /// </summary>
        public override PlaneProjection GetToProjection_Cur()
        {
            PlaneProjection pro = new PlaneProjection();
            switch (TweenToward)
            {
                case Toward.LEFT:
                    pro.CenterOfRotationX = 1;
                    pro.GlobalOffsetX = -Container.ActualWidth;
                    pro.RotationY = 90;
                    break;
                case Toward.RIGHT:
                    pro.CenterOfRotationX = 0;
                    pro.GlobalOffsetX = Container.ActualWidth;
                    pro.RotationY = -90;
                    break;
                case Toward.UP:
                    pro.CenterOfRotationY = 1;
                    pro.GlobalOffsetY = -Container.ActualHeight;
                    pro.RotationX = -90;
                    break;
                case Toward.DOWN:
                    pro.CenterOfRotationY = 0;
                    pro.GlobalOffsetY = Container.ActualHeight;
                    pro.RotationX = 90;
                    break;
            }
            return pro;
        }

        /// <summary>
        /// End pose of the new element: back at offset 0 and rotation 0, with the same pivot as its
        /// start pose.
        /// </summary>
        public override PlaneProjection GetToProjection_New()
        {
            PlaneProjection pro = new PlaneProjection();
            switch (TweenToward)
            {
                case Toward.LEFT:
                    pro.CenterOfRotationX = 0;
                    pro.GlobalOffsetX = 0;
                    pro.RotationY = 0;
                    break;
                case Toward.RIGHT:
                    pro.CenterOfRotationX = 1;
                    pro.GlobalOffsetX = 0;
                    pro.RotationY = 0;
                    break;
                case Toward.UP:
                    pro.CenterOfRotationY = 0;
                    pro.GlobalOffsetY = 0;
                    pro.RotationX = 0;
                    break;
                case Toward.DOWN:
                    pro.CenterOfRotationY = 1;
                    pro.GlobalOffsetY = 0;
                    pro.RotationX = 0;
                    break;
            }
            return pro;
        }

        /// <summary>
        /// Repeats Begin step for step. Despite its name it follows TweenToward exactly as Begin
        /// does, not just the left direction.
        /// </summary>
        private void Left_Tween()
        {
            if (CurElement == null || NewElement == null || Container == null) { return; }

            Storyboard story = new Storyboard();

            PlaneProjection fromPro_Cur = GetFromProjection_Cur();
            PlaneProjection toPro_Cur = GetToProjection_Cur();

            PlaneProjection fromPro_New = GetFromProjection_New();
            PlaneProjection toPro_New = GetToProjection_New();

            DoubleAnimation anGlobalOffsetX_cur = new DoubleAnimation() { To = toPro_Cur.GlobalOffsetX };
            DoubleAnimation anGlobalOffsetY_cur = new DoubleAnimation() { To = toPro_Cur.GlobalOffsetY };
            DoubleAnimation anRotationX_cur = new DoubleAnimation() { To = toPro_Cur.RotationX };
            DoubleAnimation anRotationY_cur = new DoubleAnimation() { To = toPro_Cur.RotationY };

            DoubleAnimation anGlobalOffsetX_new = new DoubleAnimation() { To = toPro_New.GlobalOffsetX };
            DoubleAnimation anGlobalOffsetY_new = new DoubleAnimation() { To = toPro_New.GlobalOffsetY };
            DoubleAnimation anRotationX_new = new DoubleAnimation() { To = toPro_New.RotationX };
            DoubleAnimation anRotationY_new = new DoubleAnimation() { To = toPro_New.RotationY };


            story.Children.Add(anGlobalOffsetX_cur);
            story.Children.Add(anGlobalOffsetX_new);
            story.Children.Add(anGlobalOffsetY_cur);
            story.Children.Add(anGlobalOffsetY_new);
            story.Children.Add(anRotationX_cur);
            story.Children.Add(anRotationX_new);
            story.Children.Add(anRotationY_cur);
            story.Children.Add(anRotationY_new);

            CurElement.Projection = fromPro_Cur;
            NewElement.Projection = fromPro_New;


            Storyboard.SetTarget(anGlobalOffsetX_cur, CurElement.Projection);
            Storyboard.SetTargetProperty(anGlobalOffsetX_cur, new PropertyPath("GlobalOffsetX"));

            Storyboard.SetTarget(anGlobalOffsetX_new, NewElement.Projection);
            Storyboard.SetTargetProperty(anGlobalOffsetX_new, new PropertyPath("GlobalOffsetX"));

            Storyboard.SetTarget(anGlobalOffsetY_cur, CurElement.Projection);
            Storyboard.SetTargetProperty(anGlobalOffsetY_cur, new PropertyPath("GlobalOffsetY"));

            Storyboard.SetTarget(anGlobalOffsetY_new, NewElement.Projection);
            Storyboard.SetTargetProperty(anGlobalOffsetY_new, new PropertyPath("GlobalOffsetY"));

            Storyboard.SetTarget(anRotationX_cur, CurElement.Projection);
            Storyboard.SetTargetProperty(anRotationX_cur, new PropertyPath("RotationX"));

            Storyboard.SetTarget(anRotationX_new, NewElement.Projection);
            Storyboard.SetTargetProperty(anRotationX_new, new PropertyPath("RotationX"));

            Storyboard.SetTarget(anRotationY_cur, CurElement.Projection);
            Storyboard.SetTargetProperty(anRotationY_cur, new PropertyPath("RotationY"));

            Storyboard.SetTarget(anRotationY_new, NewElement.Projection);
            Storyboard.SetTargetProperty(anRotationY_new, new PropertyPath("RotationY"));


            Container.Children.Add(NewElement);


            story.Completed += delegate(object obj, EventArgs e)
            {
                NewElement.Projection = toPro_New;
                CompletedHandler(e);
            };
            story.Begin();
        }

        /// <summary>
        /// Passes a storyboard's Completed event arguments to CompletedHandler unchanged.
        /// </summary>
        private void story_Completed(object sender, EventArgs e)
        {
            CompletedHandler(e);
        }
    }
}
