/*
 * Names the nine points of a control, three columns by three rows, that its position can be
 * anchored to.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

namespace Lode_Runner
{
    /// <summary>
    /// Тип точки привязки 
    /// контрола к его положению
    /// </summary>
    public enum PositionType
    {
        /// <summary>
        /// Members are grouped by column: left, right, then centre, so RightTop is 3 and Centr is
        /// 7.
        /// </summary>
        LeftTop, LeftCentr, LeftBottom,
        RightTop, RightCentr, RightBottom,
        CentrTop, Centr, CentrBottom
    }
}
