/*
 * Defines the sprite tiles used for packets on a stage. The base class turns a (shape, colour)
 * pair into a tile index and sizes the quad from the game's packet width. The derived class
 * decodes a sequential ID into that pair and supports touch hit-testing and dragging.
 * SetTypeFromId reads the texture info of the parent SpriteList, so the packet must already belong
 * to one. HitTest stores the touch offset that DragTo later subtracts, which keeps the grabbed
 * point under the finger.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace net.calverex.packetqueen
{
    /// <summary>
    /// ステージ内で使うパケットのベースクラス
    /// </summary>
    public class StagePacketBase : SpriteTile
    {
        public int ColorType { get; set; }
        public int ShapeType { get; set; }

        public StagePacketBase()
            : base()
        {
        }

        /// <summary>
        /// タイプを基にタイルインデックスを指定
        /// </summary>
        public void SetType(Vector2i type)
        {
            ShapeType = type.X;
            ColorType = type.Y;
            // X selects the tile column (shape) and Y selects the row (colour) in the sprite
            // sheet.
            TileIndex2D = type;
        }

        /// <summary>
        /// サイズをデフォルトにもどす
        /// </summary>
        public void SetSizeToDefault()
        {
            Quad.S = new Vector2(Game.Instance.PacketWidth);
        }

        /// <summary>
        /// サイズを変更する
        /// </summary>
        public void SetScaleTo(float scale)
        {
            // The absolute value keeps the quad size positive, so a negative scale gives the same
            // size as its magnitude.
            scale = FMath.Abs(scale);
            Quad.S = new Vector2(Game.Instance.PacketWidth * scale);
        }
    }

    /// <summary>
    /// ステージ内のパケットクラス
    /// </summary>
    public class StagePacket : StagePacketBase
    {
        public int ID; // 全体の通し番号, ステージ内では一意だが複数ステージを通して一意ではない
        private Vector2 TouchOffset;

        public StagePacket()
            : base()
        {
            Visible = false;
        }

        /// <summary>
        /// 通しの番号でセットする
        /// </summary>
        public void SetTypeFromId(int id)
        {
            ID = id;
            var list = (SpriteList)base.Parent;
            var numTiles = list.TextureInfo.NumTiles;
            // maxType is the number of IDs in one colour row, because each shape column owns
            // EveryPacketCount consecutive IDs. For example, with 4 tile columns and
            // EveryPacketCount 3, maxType is 12, and id 29 gives colour 29/12 = 2 and shape (29 %
            // 12)/3 = 1.
            var maxType = numTiles.X * Game.Instance.EveryPacketCount;
            var colorType = (int)FMath.Floor(id / maxType);
            var shapeType = (int)FMath.Floor((id % maxType) / Game.Instance.EveryPacketCount);
            SetType(new Vector2i(shapeType, colorType));
        }

        /// <summary>
        /// タッチに対応するパケットかどうかをテストする
        /// 対応する場合にはオフセットを保存する
        /// </summary>
        public bool HitTest(Vector2 tp)
        {
            // The rectangle runs from Position to Position + Quad.S, and the edges are exclusive,
            // so a point exactly on the border is not a hit.
            if (tp.X > Position.X && tp.X < Position.X + Quad.S.X &&
                tp.Y > Position.Y && tp.Y < Position.Y + Quad.S.Y)
            {
                TouchOffset = new Vector2(tp.X - Position.X, tp.Y - Position.Y);
                return true;
            }
            return false;
        }

        /// <summary>
        /// ドラッグ先の座標にセルを動かす
        /// </summary>
        public void DragTo(Vector2 np)
        {
            // The offset comes from the last successful HitTest. If none has happened yet, it is
            // zero and the packet's corner jumps to the touch point.
            Position = new Vector2(np.X - TouchOffset.X, np.Y - TouchOffset.Y);
        }

        /// <summary>
        /// 指定座標からの距離を取る
        /// </summary>
        public Vector2 GetLengthFrom(Vector2 pos)
        {
            // Returns the vector from the packet's position to pos, not a scalar distance.
            return new Vector2(pos.X - Position.X, pos.Y - Position.Y);
        }
    }
}
