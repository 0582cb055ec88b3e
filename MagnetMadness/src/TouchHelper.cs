/*
 * Tests whether a touch lies strictly inside a node's scaled bounds, with the node's Position
 * taken as its centre.
 */
using CocosSharp;

namespace MagnetMadness
{
    public class TouchHelper
    {
        public static bool IsTouchingNode( CCNode node, CCTouch touch )
        {
            var pos = node.Position;
            var size = node.ScaledContentSize;
            // Moves pos to the top-left corner: a centre at (100,200) with size 40 by 60 gives
            // (80,230), and only x between 80 and 120 and y between 170 and 230 hit, edges
            // excluded.
            pos.X -= size.Width / 2.0f;
            pos.Y += size.Height / 2.0f;

            var loc = touch.Location;

            if ( loc.X > pos.X && loc.X < (pos.X + size.Width) && loc.Y < pos.Y && loc.Y > (pos.Y - size.Height) )
            {
                return true;
            }

            return false;
        }
    }
}
