/*
 * Holds static helpers for touch coordinate conversion, gamepad idle checks, debug warnings and
 * screen scaling. The scaling helpers fit the 960×544 reference screen into the current viewport.
 * GetScreenScale keeps the smaller axis ratio, and GetAdjustedScenePosition centres the scaled
 * screen. The GetScaled* helpers multiply by Game.Instance.ScreenScale and, where needed, add
 * AdjustedScenePosition. Those game values must be set before these helpers give useful results.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.UI;
using System.Diagnostics;
namespace net.calverex.packetqueen
{
    public static class Utility
    {
        /// <summary>
        /// 画面サイズを元にして補正されたタッチ側のピクセルを帰す
        /// </summary>
        public static Vector2 GetTouchPositionOnScreenSize(Vector2 pos)
        {
            // Maps each axis from the -1..1 range to 0..size. With a width of 960, X = -1 gives 0,
            // X = 0 gives 480 and X = 1 gives 960.
            Vector2 result = new Vector2((pos.X + 1f) * Game.Instance.ScreenWidth * 0.5f,
                (pos.Y + 1f) * Game.Instance.ScreenHeight * 0.5f);
            return result;
        }

        /// <summary>
        /// 警告を出力
        /// </summary>
        public static void Warning(string message)
        {
            Debug.WriteLine(message);
        }

        /// <summary>
        /// パッドが何も入力されていないか判定する
        /// </summary>
        public static bool PadIsFree(Input2.GamePadData pad)
        {
            // 十字キーとボタン
            if (pad.Up.Down || pad.Right.Down || pad.Down.Down || pad.Left.Down
                || pad.Circle.Down || pad.Cross.Down || pad.Square.Down || pad.Triangle.Down)
            {
                return false;
            }
            // スタートセレクトショルダー
            if (pad.Start.Down || pad.Select.Down || pad.L.Down || pad.R.Down)
            {
                return false;
            }

            // Only the listed buttons are checked, so analog stick input still counts as free.
            return true;
        }

        /// <summary>
        /// 画面スケールを計算して帰す
        /// </summary>
        public static float GetScreenScale()
        {
            var viewportSize = Director.Instance.GL.GetViewportf().Size;
            float screenScale = 1f;
            // Despite its name, heightScale holds the horizontal ratio, and widthScale holds the
            // vertical one. Only the smaller ratio is returned, so the whole reference screen
            // fits. With a 1920×1080 viewport the ratios are 2.0 and about 1.985, so the scale is
            // 1.985.
            float heightScale = viewportSize.X / VitaScreenSize.X;
            float widthScale = viewportSize.Y / VitaScreenSize.Y;
            if (widthScale < heightScale)
            {
                screenScale = widthScale;
            }
            else
            {
                screenScale = heightScale;
            }

            return screenScale;
        }

        /// <summary>
        /// 画面スケール時のシーン原点を返す
        /// </summary>
        public static Vector2 GetAdjustedScenePosition()
        {
            var viewportSize = Director.Instance.GL.GetViewportf().Size;
            float scaledWidth = Game.Instance.ScreenWidth * Game.Instance.ScreenScale;
            float scaledHeight = Game.Instance.ScreenHeight * Game.Instance.ScreenScale;
            float adjustedX = 0f;
            float adjustedY = 0f;

            // Spare room is split evenly on both sides only when it exceeds one pixel. A smaller
            // gap leaves the origin at zero. With a 1920×1080 viewport and a 960×544 screen at
            // scale 1.985, the scaled width is about 1905.9, so adjustedX is about 7.06, while the
            // height fills the viewport and adjustedY stays 0.
            if ((viewportSize.X - scaledWidth) > 1f)
            {
                adjustedX = (viewportSize.X - scaledWidth) * 0.5f;
            }
            if ((viewportSize.Y - scaledHeight) > 1f)
            {
                adjustedY = (viewportSize.Y - scaledHeight) * 0.5f;
            }

            // Flooring keeps the origin on whole pixels.
            return new Vector2(FMath.Floor(adjustedX), FMath.Floor(adjustedY));
        }

        /// <summary>
        /// スケールされた長さを返す
        /// </summary>
        public static float GetScaledLength(float len)
        {
            // FMath.Floor rounds toward negative infinity, so a negative length moves away from
            // zero.
            return FMath.Floor(len * Game.Instance.ScreenScale);
        }

        /// <summary>
        /// スケールされたフォントサイズを返す
        /// </summary>
        public static int GetScaledFontSize(int fs)
        {
            // Font sizes are rounded to the nearest integer, unlike lengths, which are floored.
            // For example, 10 at scale 1.985 is 19.85, which becomes 20.
            var result = (int)FMath.Round(fs * Game.Instance.ScreenScale);

            return result;
        }

        /// <summary>
        /// スケールされた位置ベクトルを返す
        /// </summary>
        public static Vector2 GetScaledPosition(Vector2 pos)
        {
            // No centring offset is added here, so this suits relative offsets rather than
            // absolute scene positions.
            return new Vector2(GetScaledLength(pos.X), GetScaledLength(pos.Y));
        }

        /// <summary>
        /// スケールされた位置ベクトルを返す
        /// </summary>
        public static Vector2 GetScaledAdjustedPosition(Vector2 pos)
        {
            // Each coordinate is scaled first and then shifted by the centring origin, which turns
            // reference-screen coordinates into viewport pixels.
            float nx = pos.X * Game.Instance.ScreenScale + Game.Instance.AdjustedScenePosition.X;
            float ny = pos.Y * Game.Instance.ScreenScale + Game.Instance.AdjustedScenePosition.Y;
            return new Vector2(FMath.Floor(nx), FMath.Floor(ny));
        }

        /// <summary>
        /// スケールされたサイズを返す
        /// </summary>
        public static Vector2 GetScaledSize(Vector2 size)
        {
            float nx = size.X * Game.Instance.ScreenScale;
            float ny = size.Y * Game.Instance.ScreenScale;
            return new Vector2(FMath.Floor(nx), FMath.Floor(ny));
        }

        /// <summary>
        /// Serves as the reference size that GetScreenScale divides the viewport by.
        /// </summary>
        public static Vector2 VitaScreenSize = new Vector2(960f, 544f);
    }

    public struct CalverexColors
    {
        /// <summary>
        /// The components are red, green, blue and alpha, each in the 0..1 range.
        /// </summary>
        public static Vector4 LightBlue = new Vector4(0.674f, 0.956f, 1f, 1f);
    }
}
