/*
 * Runs a conveyor lane of packet sprites that steps one cell right at timed intervals, with side
 * paths that pick the head packet up into a filter lane or into a five-slot buffer. Initialize
 * builds the sprites, tray positions and a shuffled stack of packet ids, and must run before
 * OnTimerFeedLane, which the caller drives with frame time. Each tick goes through a wait phase
 * and then a move phase. When the move phase ends, the head packet retires, the lane advances and
 * a new packet spawns from the stack. Game.Instance supplies the pass, filter and buffer tests
 * that decide which picked packets survive, and each refill of the stack shortens the wait, down
 * to a floor.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;


// ************************************************** Namespaces

namespace net.calverex.packetqueen
{

    public class StageMainLane
    {
        /// <summary>
        /// Gates OnTimerFeedLane after its buffer check; it is cleared while the last buffer slot
        /// is filling and when the final step runs.
        /// </summary>
        public bool Enabled = true;
        public SpriteUV BackGround;
        public int SpawnCount;
        /// <summary>
        /// When set, the next completed lane step disables the lane and calls
        /// Game.Instance.FinishStage.
        /// </summary>
        public bool GoFinal;
        /// <summary>
        /// Head of the lane, one cell right of tray 0 (421 + 106 = 527 on X with the defaults); the
        /// packet placed here becomes CurrentTarget.
        /// </summary>
        public Vector2 TargetPosition;
        /// <summary>
        /// Size of the last shuffled stack, used to scale the remaining-packet bottle.
        /// </summary>
        public int MaxPacketCount{get; private set;}
        /// <summary>
        /// True through the move phase of a step, so the feed sound plays once per step.
        /// </summary>
        public bool IsFeeding{get; private set;}
        public StagePacket CurrentTarget{get; private set;}
        
        private int _stagelevel;
        /// <summary>
        /// The setter caps the level at 5, while ChangeLaneSpeed keeps shortening the wait beyond
        /// that.
        /// </summary>
        public int StageLevel{
            get{return _stagelevel;}
            private set{
                _stagelevel = value;
                if(_stagelevel > 5){
                    _stagelevel = 5; 
                }
            }
        }
        /// <summary>
        /// For each tray slot, the WorkingPackets index it shows, or a negative value while the
        /// lane is still filling; it starts at -5..-1.
        /// </summary>
        private List<int> MainTrayIndex;
        /// <summary>
        /// Tray 0 is rightmost: with the defaults, X runs 421, 315, 209, 103, -3.
        /// </summary>
        private List<Vector2> MainTrayPosition;
        
        private StagePacket RemovingTarget;
        /// <summary>
        /// Retired and filtered packets wait here and are destroyed only once more than two are
        /// queued, so the most recent ones stay on screen.
        /// </summary>
        private System.Collections.Queue RemoveQueue;
        
        private int LaneSize = 5;
        /// <summary>
        /// Packets on the lane in spawn order, oldest first; index 0 becomes the next target.
        /// </summary>
        private List<StagePacket> WorkingPackets;
        private List<StagePacketBase> TargetIndicator;
        private FontMap IndicatorFont;
        private Label IndicatorLabel;
        private Vector2 IndicatorPosition = new Vector2(520f, 350f);
        private float IndicatorScale = 0.4f;
        private Vector2 SpawnPosition = new Vector2(-109.0f, 270f);
        private float CellWidth = 106f;
        private Vector2 RemovingTargetPosition;
        private float PacketMoveDuration = 0.3f;
        /// <summary>
        /// Frame counts convert at 60 per second through SecondInFrame, so 18 frames is 0.3 s per
        /// cell.
        /// </summary>
        private float PacketMoveDefaultFrames = 18f;
        private float PacketMoveFrames;
        private float PacketMoveSpeed;
        private float PacketMoveSpeedForTarget;
        private float PacketMoveSpeedForRemove;
        /// <summary>
        /// Seconds since the last completed step; it is reset to 0 then, or pushed up by
        /// FeedManually.
        /// </summary>
        private float DuringFromBefore;
        
        public float PacketMoveWaitTime = 0.7f;
        /// <summary>
        /// Factor applied to the wait frames on each speed-up, and the divisor used to derive move
        /// frames from them.
        /// </summary>
        private float PacketMoveWaitTimeAccel = 0.8f;
        private float PacketMoveWaitDefaultFrames = 42f;
        private float PacketMoveWaitMinimumFrames = 12f;
        private float PacketMoveWaitFrames;
        private float SecondInFrame = 0.016666668f;
        private TextureInfo PacketTextureInfo;
        private Vector2i PacketTextureMatrix = new Vector2i(5, 7);
        private SpriteList PacketList;
        /// <summary>
        /// Distinct packet ids in random order; one is popped for each spawned packet.
        /// </summary>
        private Stack<int> PacketStack;
        private List<StagePacket> FilteringPackets = new List<StagePacket>();
        /// <summary>
        /// Packet rising toward the filter lane; it is checked once its move action ends.
        /// </summary>
        private StagePacket PreFilteringPacket;
        
        private int PacketBufferSize = 5;
        private List<StagePacket> PacketBuffer = new List<StagePacket>();
        private List<Vector2> BufferPositions = new List<Vector2>();
        /// <summary>
        /// False after a buffer add; CheckPacketBuffer sets it once it has tested and sorted the
        /// buffer.
        /// </summary>
        private bool BufferSorted;
        /// <summary>
        /// Set after a full buffer is sorted, so the next idle pass runs TestBuffetSet.
        /// </summary>
        private bool BufferFilled;
        /// <summary>
        /// True while the moves started by FeedBuffer run; OnTimerFeedLane then destroys the
        /// buffer.
        /// </summary>
        private bool BufferFeeding;
        
        private string PickUpSePath = "/Application/assets/pickup.wav";
        private string FeedSePath = "/Application/assets/feed.wav";
        private string ShuffleAlertSePath = "/Application/voices/v_preshuffle.wav";
        private string ShuffleSePath = "/Application/voices/v_shuffle.wav";
        
        private SpriteTile RestBottle;
        private TextureInfo RestBottleTexture;
        private string RestBottleImagePath = "/Application/assets/rest_bottle.png";
        private Vector2 RestBottlePosition = new Vector2(862f, 20f);
        
        private SpriteUV TargetDirection;
        private TextureInfo TargetDirectionTexture;
        private string TargetDirectionImagePath = "/Application/assets/target_indicator.png";
        private Vector2 TargetDirectionPosition = new Vector2( 550f, 185f);
        
        public StageMainLane(SpriteUV bg)
        {
            BackGround = bg;
        }
        
        public void Initialize()
        {
            // Textures and font are rebuilt only when the packet texture is missing or disposed,
            // which lets Initialize run again after DisposeAll.
            if(PacketTextureInfo == null || PacketTextureInfo.Disposed)
            {
                PacketTextureInfo = new TextureInfo(new Sce.PlayStation.Core.Graphics.Texture2D("/Application/assets/packets.png", false), PacketTextureMatrix, TRS.Quad0_1);
                TargetDirectionTexture = new TextureInfo(new Sce.PlayStation.Core.Graphics.Texture2D(TargetDirectionImagePath, false));
                RestBottleTexture = new TextureInfo(new Sce.PlayStation.Core.Graphics.Texture2D(RestBottleImagePath, false), new Vector2i(11, 1));
                IndicatorFont = new FontMap(new Sce.PlayStation.Core.Imaging.Font(AssetCatalog.DefaultFontPath, 16, Sce.PlayStation.Core.Imaging.FontStyle.Bold), 512);
            }
            // Resets speed to the level 0 defaults: 42 wait frames, which is 0.7 s.
            StageLevel = 0;
            PacketMoveFrames = PacketMoveDefaultFrames;
            PacketMoveWaitFrames = PacketMoveWaitDefaultFrames;
            PacketMoveWaitTime = SecondInFrame * PacketMoveWaitFrames;
            PacketStack = new Stack<int>();
            RemoveQueue = new System.Collections.Queue();
            WorkingPackets = new List<StagePacket>();
            
            PacketList = new SpriteList(PacketTextureInfo);
            BackGround.AddChild(PacketList);
            
            MainTrayIndex = new List<int>();
            MainTrayPosition = new List<Vector2>();
            for(int i=0; i<LaneSize; i++)
            {
                // A negative index leaves its tray empty until FeedLane has stepped enough times.
                MainTrayIndex.Add(i - LaneSize);
                MainTrayPosition.Add(new Vector2(SpawnPosition.X + CellWidth * (LaneSize - i) , SpawnPosition.Y));
            }
            TargetPosition = MainTrayPosition[0] + new Vector2(CellWidth, 0f);
            RemovingTargetPosition = TargetPosition + new Vector2(CellWidth * 2, 0f);
            float bufferY = 50f;
            // Centers the middle of the five buffer slots, so slot 2 lands at (ScreenWidth - 106)
            // / 2.
            float bufferStartX = (Game.Instance.ScreenWidth - CellWidth) * 0.5f - (CellWidth * 2f);
            for(int a=0; a<PacketBufferSize; a++)
            {
                BufferPositions.Add(new Vector2(bufferStartX + CellWidth * a, bufferY));
            }
            
            TargetDirection = new SpriteUV(TargetDirectionTexture);
            TargetDirection.Quad.S = TargetDirectionTexture.TextureSizef;
            TargetDirection.Position = TargetDirectionPosition;
            TargetDirection.Visible = false;
            BackGround.AddChild(TargetDirection);
             
            RestBottle = new SpriteTile(RestBottleTexture);
            RestBottle.TileIndex2D = new Vector2i(0, 0);
            RestBottle.Quad.S = new Vector2(78f, 157f);
            RestBottle.Position = RestBottlePosition;
            BackGround.AddChild(RestBottle);
            
            // Order matters: PacketList must exist before SetRachelRequest adds indicators, and
            // the stack must be filled before AddPacketToLane pops the first packet.
            SetPacketMoveSpeed();
            SetRachelRequest();
            ShufflePacketStack();
            AddPacketToLane();
            GoFinal = false;
            Enabled = true;
        }
        
        public void RemoveAll()
        {
            PacketList.RemoveAllChildren(true);
            BackGround.RemoveAllChildren(true);
        }
        
        public void DisposeAll()
        {
            TargetDirectionTexture.Dispose();
            RestBottleTexture.Dispose();
            PacketTextureInfo.Dispose();
            IndicatorFont.Dispose();
        }
        
        public void SetStageLevel(int level)
        {
            // The effect is cumulative on the current state; Initialize is what resets it to level
            // 0.
            for(int j=0; j<level; j++){
                ChangeLaneSpeed();
            }
        }
        
        private void SetPacketMoveSpeed()
        {
            // Move frames shrink only once the wait becomes shorter than them. For example, a wait
            // of 14 gives 14 / 0.8 = 17.5 frames, capped at the 18-frame default.
            if(PacketMoveFrames > PacketMoveWaitFrames)
            {
                PacketMoveFrames = PacketMoveWaitFrames / PacketMoveWaitTimeAccel;
                if(PacketMoveFrames > PacketMoveDefaultFrames){
                    PacketMoveFrames = PacketMoveDefaultFrames;
                }
            }
            PacketMoveDuration = SecondInFrame * PacketMoveFrames;
            
            // Pixels per second that cover one cell per move: 106 / 0.3 is about 353. The target
            // moves twice and the retiring packet three times as fast.
            PacketMoveSpeed = CellWidth / PacketMoveDuration;
            PacketMoveSpeedForTarget = PacketMoveSpeed * 2.0f;
            PacketMoveSpeedForRemove = PacketMoveSpeed * 3.0f;
        }
        
        private void SetRachelRequest()
        {
            Game.Instance.SetCorrectPackets();
            // Later calls only retint the existing indicators to the new target color.
            if(TargetIndicator != null)
            {
                for(int q=0; q<TargetIndicator.Count; q++)
                {
                    TargetIndicator[q].SetType(new Vector2i(q, Game.Instance.CurrentTargetColor));
                }
                return;
            }
            
            TargetIndicator = new List<StagePacketBase>();
            float x = IndicatorPosition.X;
            float w = 0f;
            // Lays five scaled indicators leftward from x = 520, one scaled width apart.
            for(int p=0; p<PacketTextureMatrix.X; p++)
            {
                StagePacketBase packet = new StagePacketBase();
                TargetIndicator.Add(packet);
                PacketList.AddChild(packet);
                packet.SetType(new Vector2i(p, Game.Instance.CurrentTargetColor));
                packet.SetSizeToDefault();
                packet.Scale = packet.Scale * IndicatorScale;
                packet.Position = new Vector2(x, IndicatorPosition.Y);
                packet.Visible = true;
                w = packet.Quad.S.X * IndicatorScale;
                x -= w;
            }
            // Steps back onto the last indicator placed, so the label lines up with the leftmost
            // one, offset on Y by one scaled width plus 5.
            x += w;
            IndicatorLabel = new Label("Pass me", IndicatorFont);
            IndicatorLabel.Position = new Vector2(x, IndicatorPosition.Y + w + 5f);
            BackGround.AddChild(IndicatorLabel);
        }
        
        private void ChangeLaneSpeed()
        {
            StageLevel ++;
            // The wait shrinks by 20% per level with rounding and is floored at 12 frames: 42, 34,
            // 27, 22, 18, 14, 12.
            PacketMoveWaitFrames = FMath.Round(PacketMoveWaitFrames * PacketMoveWaitTimeAccel);
            if(PacketMoveWaitFrames < PacketMoveWaitMinimumFrames) PacketMoveWaitFrames = PacketMoveWaitMinimumFrames;
            PacketMoveWaitTime = SecondInFrame * PacketMoveWaitFrames;
            SetPacketMoveSpeed();
        }
        
        public void ShufflePacketStack(bool changespeed=false)
        {
            // A reshuffle triggered by an empty stack also speeds up the lane and refreshes the
            // requested color.
            if(changespeed){
                AudioManager.Instance.PlayVoice(ShuffleSePath);
                ChangeLaneSpeed();
                SetRachelRequest();
            }
            PacketStack.Clear();
            int total = PacketTextureMatrix.X * PacketTextureMatrix.Y;
            // One id per tile of the 5 x 7 texture, times Game.Instance.EveryPacketCount.
            int count = total * Game.Instance.EveryPacketCount;
            float range = (float)count;
            MaxPacketCount = count;
            // Rejection sampling: a duplicate draw is discarded and redrawn until count distinct
            // ids are stacked.
            while(PacketStack.Count < count)
            {
                int rand = (int)Game.Instance.Dice.NextFloat(0f, range);
                if(PacketStack.Contains(rand)) continue;
                PacketStack.Push(rand);
            }
        }
        
        private void AddPacketToLane()
        {
            // An empty stack is refilled, and the lane sped up, before popping.
            if(PacketStack.Count < 1) ShufflePacketStack(true);
            int packetId = PacketStack.Pop();
            // Voice cue when exactly five ids remain.
            if(PacketStack.Count == 5)
            {
                AudioManager.Instance.PlayVoice(ShuffleAlertSePath);
            }
            StagePacket packet = new StagePacket();
            PacketList.AddChild(packet);
            
            packet.SetTypeFromId(packetId);
            packet.SetSizeToDefault();
            packet.Position = SpawnPosition;
            packet.Visible = true;
            WorkingPackets.Add(packet);
            
            // Maps the remaining share to bottle tiles 0..10. A full stack gives 11 and tile 0,
            // and an empty one gives 1 and tile 10. With 45% remaining, ceil(4.5) + 1 = 6, which
            // selects tile 5.
            int restPackets = (int)FMath.Ceiling(((float)PacketStack.Count / (float)MaxPacketCount) * 10f) + 1;
            RestBottle.TileIndex2D = new Vector2i(11 - restPackets, 0);
        }
        
        public void FeedManually()
        {
            // The next tick then adds dt and reaches the wait, so the move phase starts at once.
            DuringFromBefore = PacketMoveWaitTime;
        }
        
        public void MoveTargetToUpperLane()
        {
            if(CurrentTarget == null) return;
            
            TargetDirection.Visible = false;
            AudioManager.Instance.PlaySE(PickUpSePath);
            
            StagePacket target = CurrentTarget;
            CurrentTarget = null;
            // Lifts the target 1.45 cells on Y in its column; CheckPreFilteredPacket takes over
            // once this move ends.
            target.RunAction(new MoveTo(new Vector2(TargetPosition.X, TargetPosition.Y + CellWidth * 1.45f), PacketMoveDuration));
            PreFilteringPacket = target;
        }
        
        /// <summary>
        /// Raises the target to uppler buffer lane.
        /// </summary>
        public void MoveTargetToBuffer()
        {
            if(CurrentTarget == null) return;
            if(PacketBuffer.Count >= PacketBufferSize) return;
            
            // Filling the last slot pauses the lane; CheckPacketBuffer re-enables it once the
            // packet has arrived.
            if(PacketBuffer.Count >= PacketBufferSize - 1) Enabled = false;
            
            TargetDirection.Visible = false;
            AudioManager.Instance.PlaySE(PickUpSePath);
            
            int index = PacketBuffer.Count;
            StagePacket target = CurrentTarget;
            CurrentTarget = null;
            PacketBuffer.Add(target);
            target.RunAction(new MoveTo(BufferPositions[index], PacketMoveDuration));
            // Makes CheckPacketBuffer test and re-sort once movement stops.
            BufferSorted = false;
        }
        
        public void ClearBuffer()
        {
            // Removes from the end; RemovePacket skips any packet already detached.
            for(int i=PacketBuffer.Count-1; i>=0; i--){
                RemovePacket(PacketBuffer[i]);
            }
            PacketBuffer.Clear();
        }
        
        public void FeedBuffer()
        {
            BufferFeeding = true;
            for(int b=0; b<PacketBuffer.Count; b++)
            {
                // Sends every buffered packet to minus twice PacketWidth on Y, keeping its slot X;
                // OnTimerFeedLane destroys them when the last move ends.
                PacketBuffer[b].RunAction(new MoveTo(new Vector2(BufferPositions[b].X, Game.Instance.PacketWidth * - 2f), PacketMoveDuration));
            }
        }
        
        public void OnTimerFeedLane(float dt)
        {
            // Runs before the Enabled check, so a paused lane can still finish buffer handling and
            // re-enable itself.
            CheckPacketBuffer();
            if(Enabled==false) return;
            
            DuringFromBefore += dt;
            
            CheckPreFilteredPacket();
            FeedFilter(dt);
            
            // All buffer moves share one duration and start together, so the last packet going
            // idle marks the end of all of them.
            if(BufferFeeding && PacketBuffer[PacketBuffer.Count-1].NumRunningActions() < 1)
            {
                BufferFeeding = false;
                foreach(StagePacket rBuffer in PacketBuffer){
                    RemovePacket(rBuffer);
                }
                PacketBuffer.Clear();
            }
            // Wait phase: nothing on the lane moves yet.
            if(DuringFromBefore < PacketMoveWaitTime) return;
            
            if(IsFeeding == false)  AudioManager.Instance.PlaySE(FeedSePath);
            IsFeeding = true;
            
            // End of a step, at 0.7 + 0.3 s with the defaults. The old target retires, the lane
            // advances and a packet spawns, in that order, because FeedLane replaces
            // CurrentTarget.
            if(DuringFromBefore > PacketMoveWaitTime + PacketMoveDuration)
            {
                IsFeeding = false;
                FeedFinisher();
                FeedLane();
                AddPacketToLane();
                DuringFromBefore = 0f;
                TargetDirection.Visible = CurrentTarget != null && !IsFeeding;
                // A retired packet that fails Game.Instance.TestPassingPacket is destroyed now;
                // otherwise it stays in RemoveQueue.
                if(RemovingTarget != null && Game.Instance.TestPassingPacket(RemovingTarget) == false){
                    RemovePacket(RemovingTarget);
                }
                if(GoFinal){
                    Enabled = false;
                    Game.Instance.FinishStage();
                }
                return;
            }
            
            // IsFeeding is true here, so the direction marker stays hidden during the move.
            TargetDirection.Visible = CurrentTarget != null && !IsFeeding;
            // Over PacketMoveDuration, each packet drifts about one cell; FeedLane then snaps it
            // to its tray position.
            for(int i=0; i<WorkingPackets.Count; i++)
            {
                WorkingPackets[i].Position = new Vector2(WorkingPackets[i].Position.X + PacketMoveSpeed * dt, WorkingPackets[i].Position.Y);
            }
            if(CurrentTarget != null) {
                CurrentTarget.Position = new Vector2(CurrentTarget.Position.X + PacketMoveSpeedForTarget * dt, CurrentTarget.Position.Y);
            }
            if(RemovingTarget != null) {
                RemovingTarget.Position = new Vector2(RemovingTarget.Position.X + PacketMoveSpeedForRemove * dt, RemovingTarget.Position.Y);
            }
        }
        
        private void FeedLane()
        { 
            // While the lane fills, only the indices shift: after the first step they are -4..0
            // and tray 4 shows WorkingPackets[0]. Once tray 0 holds index 0, the oldest packet
            // becomes CurrentTarget and the indices stay 0..4, since one packet spawns per step.
            if(MainTrayIndex[0] < 0){
                for(int i=0; i<MainTrayIndex.Count; i++){
                    MainTrayIndex[i] ++;
                }
            } else{
                CurrentTarget = WorkingPackets[0];
                CurrentTarget.Position = TargetPosition;
                WorkingPackets.RemoveAt(0);
            }
            for(int j=0; j<MainTrayIndex.Count; j++)
            {
                if (MainTrayIndex[j] < 0) continue;
                StagePacket packet = WorkingPackets[MainTrayIndex[j]];
                // Snapping removes the drift left by per-frame movement.
                packet.Position = MainTrayPosition[j];
            }
        }
        
        private void FeedFinisher()
        {
            // Takes the target before FeedLane replaces it; with no target, RemovingTarget is
            // cleared.
            RemovingTarget = CurrentTarget;
            if(RemovingTarget == null) return;
            
            RemovingTarget.Position = RemovingTargetPosition;
            RemoveQueue.Enqueue(RemovingTarget);
            RemoveUsedPacket();
        }
        
        private void FeedFilter(float dt)
        {
            for(int i=FilteringPackets.Count-1; i>=0; i--)
            {
                StagePacket packet = FilteringPackets[i];
                float x = packet.Position.X;
                float y = packet.Position.Y;
                // Filtered packets travel left to x = 212, then along increasing Y at lane speed.
                if(x > 212f){
                    x -= PacketMoveSpeed  * dt;
                }else{
                    x = 212f;
                    y += PacketMoveSpeed * dt;
                }
                packet.Position = new Vector2(x, y);
                // Beyond ScreenHeight plus two packet heights, the packet is queued for deferred
                // removal; iterating backwards keeps RemoveAt from skipping entries.
                if(y > Game.Instance.ScreenHeight + packet.Quad.S.Y * 2f)
                {
                    RemoveQueue.Enqueue(packet);
                    FilteringPackets.RemoveAt(i);
                }
            }
        }
        
        private void RemoveUsedPacket()
        {
            // Keeps the two latest queued packets alive, with at most one removal per finished
            // step.
            if(RemoveQueue.Count > 2)
            {
                StagePacket packet = (StagePacket)RemoveQueue.Dequeue();
                RemovePacket(packet);
            }
        }
        
        private void RemovePacket(StagePacket packet)
        {
            // Skips packets that are already detached, such as one destroyed by the
            // TestPassingPacket check while still in RemoveQueue.
            if(packet.Parent == null) return;
            SpriteList parent =  packet.Parent as SpriteList;
            parent.RemoveChild(packet, true);
        }
        
        private void CheckPreFilteredPacket()
        {
            if(PreFilteringPacket == null) return;
            if(PreFilteringPacket.NumRunningActions() > 0) return;
            
            StagePacket target = PreFilteringPacket;
            PreFilteringPacket = null;
            
            // Packets that fail Game.Instance.TestFilteringPacket are destroyed; the rest join the
            // filter lane.
            if(Game.Instance.TestFilteringPacket(target) == false){
                RemovePacket(target);
                return;
            }
            FilteringPackets.Add(target);
        }
       
        private void CheckPacketBuffer()
        {
            if(PacketBuffer.Count < 1) return;
            if(PacketBuffer[PacketBuffer.Count-1].NumRunningActions() > 0) return;
            
            // Nothing to do once the buffer is sorted, unless a full-buffer check is still
            // pending.
            if((BufferSorted && !BufferFilled)) return;
            
            BufferSorted = true;
            // Resumes a lane paused by MoveTargetToBuffer.
            Enabled = true;
            
            // Second pass for a full buffer, after its sort moves end: hands the set to
            // Game.Instance.TestBuffetSet once.
            if(BufferFilled)
            { // Buffer is full case
                BufferFilled = false;
                Game.Instance.TestBuffetSet(PacketBuffer);
                return;
            }
            
            // A buffer that fails the test is discarded whole.
            if(Game.Instance.TestPacketBuffer(PacketBuffer) == false)
            {
                foreach(StagePacket item in PacketBuffer){
                    RemovePacket(item);
                }
                PacketBuffer.Clear();
                return;
            }
            
            // Orders by ColorType, then ShapeType, then slides every packet to its new slot.
            PacketBuffer.Sort((a, b) => 
            {
                if(a.ColorType == b.ColorType)
                {
                    return a.ShapeType.CompareTo(b.ShapeType);
                }
                return a.ColorType.CompareTo(b.ColorType);
            });
            
            int i = 0;
            foreach(StagePacket item in PacketBuffer)
            {
                item.RunAction(new MoveTo(BufferPositions[i++], PacketMoveDuration));
            }
            // Flags a full buffer so the next idle pass runs the set check instead of sorting
            // again.
            if(PacketBuffer.Count >= PacketBufferSize) BufferFilled = true;
        }
	}
}
