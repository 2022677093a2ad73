/*
 * A floating piece that moves to its start spot and scales to SizeRate over half a second. It then
 * rotates every frame and, after MoveWait seconds, drifts diagonally and bounces off a box half a
 * size in from each screen edge.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using net.calverex.packetqueen;

namespace net.calverex.packetqueen
{
	public class StageInvalidPacket : StagePacketBase
	{
		public bool IsFloating;
		
		Vector2 StartPosition;
		Vector2 MinPosition;
		Vector2 LastPosition;
		float MoveWaitCount;
		public float MoveWait = 10f;
		
		float SizeRate = 1f;
		float RotateAngle = 5f;
		float HorizontalMoveSpeed = 50f;
		float VerticalMoveSpeed = 50f;

		public StageInvalidPacket()
		{
		}

		public void SetStartPosition(Vector2 pos)
		{
			GetSizeAndSetPivot();
			BeginAction(pos);
		}
		
		/// <summary>
		/// x is drawn between size and the width minus size, y is size times lane, and both are
		/// clamped to the bounds; with size 64 and lane 3, y is 192.
		/// </summary>
		public void SetStartPositionAsRandom(int lane)
		{
			float size = GetSizeAndSetPivot();
			
			// Get random position
			float x = Game.Instance.Dice.NextFloat(size, Game.Instance.ScreenWidth - size);
			float y = size * lane;
			if (x < MinPosition.X)
		    {
		      x = MinPosition.X;
		    }
		    else if (x > LastPosition.X)
		    {
		      x = LastPosition.X;
		    }
		    if (y < MinPosition.Y)
		    {
		      y = MinPosition.Y;
		    }
		    else if (y > LastPosition.Y)
		    {
		      y = LastPosition.Y;
		    }
			BeginAction(new Vector2(x, y));
		}
		
		float GetSizeAndSetPivot()
		{
			float size = Game.Instance.PacketWidth * SizeRate;
			CenterSprite();
			// Bounds for the position, half a size in from each screen edge.
			LastPosition = new Vector2(Game.Instance.ScreenWidth - size * 0.5f, Game.Instance.ScreenHeight - size * 0.5f);
			MinPosition = new Vector2(size * 0.5f, size * 0.5f);
			return size;
		}
		
		void BeginAction(Vector2 pos)
		{
			StartPosition = pos;
			// Speeds are flipped when the target lies left of or below the current position, so
			// the later drift continues the direction of approach. Each call flips relative to the
			// current sign.
			if (pos.X < Position.X)
			{
				HorizontalMoveSpeed *= -1;
			}
			if (pos.Y < Position.Y)
			{
				VerticalMoveSpeed*= -1;
			}
			RunAction(new MoveTo(StartPosition, 0.5f));
    		RunAction(new ScaleTo(new Vector2(SizeRate), 0.5f));
		}
		
		public void StepOut()
		{
			
		}

		public override void Update(float dt)
		{
			Rotate(RotateAngle * dt);
			MoveWaitCount += dt;
			// Rotation runs from the first frame, but drifting starts only after MoveWait seconds,
			// 10 by default.
			if (MoveWaitCount < MoveWait)
			{
				return;
			}
			float x = Position.X + HorizontalMoveSpeed * dt;
			float y = Position.Y + VerticalMoveSpeed * dt;
			// Once the next position is out of bounds the speed turns back towards the inside, but
			// that position is still applied, so the piece can overshoot by one frame's step.
			if (x > LastPosition.X || x < MinPosition.X)
			{
				HorizontalMoveSpeed = FMath.Abs(HorizontalMoveSpeed) * (x > LastPosition.X ? -1 : 1);
			}
			if (y > LastPosition.Y || y < MinPosition.Y)
			{
				VerticalMoveSpeed = FMath.Abs(VerticalMoveSpeed) * (y > LastPosition.Y ? -1 : 1);
			}
			Position = new Vector2(x, y);
		}
	}
}
