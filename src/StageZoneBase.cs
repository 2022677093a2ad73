/*
 * Provides a rectangular zone that packets can be registered into. HitTest checks a point against
 * the rectangle, and RegistPacket queues the packet in LaneQueue and then calls the virtual
 * OnPacketRegisterd hook, which is empty here, so subclasses can react. DisposeUsedPacket destroys
 * the oldest packet in DisposeQueue once that queue holds at least DisposeThreshold entries.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

// ************************************************** Namespaces

namespace net.calverex.packetqueen
{

    public class StageZoneBase
    {
        public Vector2 Position;
        public Vector2 Size;
        public Vector2 TrayPosition;
        public Vector2 TargetPoint;
        public float MoveDuration = 0.5f;
        
        protected bool RegisterByGamePad;
        protected SpriteUV BackGround;
        
        protected System.Collections.Queue LaneQueue = new System.Collections.Queue();
        protected System.Collections.Queue DisposeQueue = new System.Collections.Queue();
        protected int DisposeThreshold = 100;

        public StageZoneBase(SpriteUV bg)
        {
            BackGround = bg;
        }
        
        public bool HitTest(Vector2 pos)
        {
            // Edges are excluded: with Position (100, 50) and Size (200, 80), (100, 60) misses and
            // (150, 60) hits.
            if( pos.X > Position.X && pos.X < Position.X + Size.X &&
                pos.Y > Position.Y && pos.Y < Position.Y + Size.Y){
                return true;
            }
            
            return false;
        }
        
        public void RegistPacket(StagePacket packet)
        { 
            LaneQueue.Enqueue(packet);
            OnPacketRegisterd();
        }
        
        public void RegistPacket(StagePacket packet, bool pad)
        {
            // Set before queuing so the hook can read it; the value persists for later
            // one-argument calls.
            RegisterByGamePad = pad;
            RegistPacket(packet);
        }
        
        public void SetPositionAndSize(Vector4 ps)
        {
            // X and Y give the corner, Z and W the size.
            Position = new Vector2(ps.X, ps.Y);
            Size = new Vector2(ps.Z, ps.W);
        }
        
        public virtual void OnPacketRegisterd(){}
        
        protected void DisposeUsedPacket(int count=1)
        {
            // Removes at most one packet per call: with 100 queued, a call removes the oldest and
            // leaves 99.
            if(DisposeQueue.Count < DisposeThreshold) return;
            StagePacket packet = (StagePacket)DisposeQueue.Dequeue();
            SpriteList parent = (SpriteList)packet.Parent;
            parent.RemoveChild(packet, true);
        }
	}
}
