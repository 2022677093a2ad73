/*
 * Plays a scripted cutscene from a text file. Process reads every line into a buffer, and
 * TickConductor, called once per frame, works as a state machine over it. Plain characters collect
 * in CurrentText, while bracketed tags are queued and run one per tick by handlers that set the
 * speaker name, move images, wait, play music or switch scenes. A p tag hands the collected text
 * to a typewriter effect, after which the conductor waits for a button or touch to continue or
 * skip. ScenarioImage wraps one optional sprite, so the conductor can call it before anything is
 * loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace net.calverex.packetqueen {
  public class ScenarioConductor {
    private List<string> LineBuffer = new List<string>();
    /// <summary>
    /// Index of the next unread line in LineBuffer; Process resets it to zero.
    /// </summary>
    private int LineCursor;
    public ScenarioTextPanel NamePanel { get; set; }
    public ScenarioTextPanel TextPanel { get; set; }
    public SpriteUV NextButton { get; set; }
    public SpriteUV SkipButton { get; set; }
    public ScenarioImage CharImage { get; set; }
    /// <summary>
    /// Indexed by the layer attribute of evimage and remevimage, so it must hold an entry for every
    /// layer a script uses.
    /// </summary>
    public List<ScenarioImage> SubImages;
    /// <summary>
    /// Lower-left corner of the skip button in screen coordinates; TickConductor pairs it with
    /// SkipButton's quad size for the touch hit test.
    /// </summary>
    public Vector2 SkipButtonPosition;

    private string CurrentName = "";
    private string CurrentText = "";
    /// <summary>
    /// Snapshot of the text being typed; WritingCursor is the index of the next character to show.
    /// </summary>
    private char[] WritingText;
    private int WritingCursor;
    /// <summary>
    /// Elapsed time since the last typed character; it is reset to zero rather than reduced, so a
    /// tick with dt 0.0167 types one character and the leftover 0.0067 is dropped.
    /// </summary>
    private float TimeFromBefore;
    private float TimeToWrite = 0.01f;
    /// <summary>
    /// Length of the current wait in seconds; WaitCount is the time elapsed so far.
    /// </summary>
    private float WaitTime;
    private float WaitCount;

    public string CurrentScene;
    public bool IsForceWaiting;
    public bool IsCharacterFading;
    public bool IsWriting;
    public bool IsPausing;
    public bool IsStandingByToPlay;
    public bool IsStandingByToReset;
    public bool IsStandingByToEndroll;

    /// <summary>
    /// Tag bodies without their brackets, in the order they were scanned.
    /// </summary>
    private Queue<string> CommandQueue = new Queue<string>();

    /// <summary>
    /// Everything from this character to the end of the line is ignored, even inside a tag.
    /// </summary>
    private char CommentStart = ';';
    private char TagStart = '[';
    private char TagEnd = ']';

    /// <summary>
    /// Right edge the character image is aligned to. CharacterLastPositionX is recomputed on each
    /// load as 480 minus the image width.
    /// </summary>
    private float CharacterRightLimitX = 480f;
    private float CharacterLastPositionX = 20f;
    private float CharacterLastPositionY = 178f;
    private float CharacterMoveDuration = 0.5f;
    private string CharacterImagePathFormat = "/Application/assets/hsimage/hm_{0}.png";
    private string AssetPathFormat = "/Application/assets/{0}";

    public ScenarioConductor() {
    }

    /// <summary>
    /// Resets only the state flags; buffers, cursors and text are handled by Process.
    /// </summary>
    public void Initialize() {
      IsForceWaiting = false;
      IsCharacterFading = false;
      IsWriting = false;
      IsPausing = false;
      IsStandingByToPlay = false;
      IsStandingByToReset = false;
      IsStandingByToEndroll = false;
    }

    /// <summary>
    /// Loads the whole file before scanning, then scans the first line at once so the next tick has
    /// tags or text to act on.
    /// </summary>
    public void Process( string path ) {
      CommandQueue.Clear();
      LineBuffer.Clear();
      LineCursor = 0;
      using (var stReader = new StreamReader(path)) {
        string ln;
        while ((ln = stReader.ReadLine()) != null) {
          LineBuffer.Add(ln);
        }
      }
      PrintNextLine();
    }

    /// <summary>
    /// The checks run in priority order: forced wait, then typing, then waiting for input, then
    /// scene transitions, then one queued tag, then flushing or scanning. Each tick handles at most
    /// one tag plus one scanned line.
    /// </summary>
    public void TickConductor( float dt ) {
      if (IsForceWaiting) {
        OnTickForceWait(dt);
        return;
      } else if (IsWriting) {
        OnTickWriteText(dt);
        return;
      } else if (IsPausing) {
        // Circle continues to the next line and Triangle skips to the stage.
        if (Input2.GamePad.GetData(0).Circle.Press) {
          PrintNextLine();
        } else if (Input2.GamePad.GetData(0).Triangle.Press) {
          SkipToStage();
        } else {
          var pk = Input2.Touch00;
          if (pk.Press) {
            var localpos = Utility.GetTouchPositionOnScreenSize(pk.Pos);
            // The bounds use strict comparisons, so a touch exactly on the button edge counts as a
            // touch elsewhere and continues.
            if (localpos.X > SkipButtonPosition.X
                && localpos.X < SkipButtonPosition.X + SkipButton.Quad.S.X
                && localpos.Y > SkipButtonPosition.Y
                && localpos.Y < SkipButtonPosition.Y + SkipButton.Quad.S.Y) {
              SkipToStage();
            } else {
              PrintNextLine();
            }
          }
        }
        return;
      } else {
        // These flags are set by the goto handlers and only cleared by Initialize, so FinishTalk
        // is called again on every tick while one stays set.
        if (IsStandingByToPlay) {
          Game.Instance.FinishTalk("game");
          return;
        } else if (IsStandingByToReset) {
          Game.Instance.FinishTalk("title");
          return;
        } else if (IsStandingByToEndroll) {
          Game.Instance.FinishTalk("endroll");
          return;
        } else if (CommandQueue.Count > 0) {
          IsWriting = false;
          if (ParseTag(CommandQueue.Dequeue())) {
            ProcessToPausePoint();
          }
        } else if (CurrentText != "" && LineCursor >= LineBuffer.Count) {
          OnPause();
          return;
        } else {
          ProcessToPausePoint();
        }
      }
    }

    /// <summary>
    /// A current stage of 9 or more goes to the end roll; any lower stage goes to play, which also
    /// fades the music.
    /// </summary>
    public void SkipToStage() {
      AudioManager.Instance.PlaySE(AssetCatalog.CommandButtonSePath);
      IsPausing = false;
      if (Game.Instance.CurrentStage >= 9) {
        OnGoToEndroll();
      } else {
        OnGoToPlay();
      }
    }

    /// <summary>
    /// Tags still queued from the line that held the p tag stay ahead of the new line's tags, so
    /// script order is kept.
    /// </summary>
    public void PrintNextLine() {
      IsPausing = false;
      TextPanel.Text = "";
      NextButton.Visible = false;
      SkipButton.Visible = false;
      if (LineCursor >= LineBuffer.Count) {
        return;
      }
      ProcessToPausePoint();
    }

    /// <summary>
    /// Scans exactly one line. Text goes straight into CurrentText while tags are only queued, so a
    /// line's text arrives before any of its tags run. For example, "Hi [r]there[p]" gives
    /// CurrentText "Hi there" and the queue r, p.
    /// </summary>
    private void ProcessToPausePoint() {
      if (LineCursor >= LineBuffer.Count) {
        return;
      }
      if (LineBuffer[LineCursor].Length > 0) {
        var chs = LineBuffer[LineCursor].ToCharArray();
        bool isIntag = false;
        // An open bracket with no closing bracket before the line ends drops the partial tag,
        // because this buffer and isIntag start over for each line.
        string elmstr = "";
        for (int i = 0; i < chs.Length; ++i) {
          char ch = chs[i];
          if (ch == CommentStart) {
            break;
          }
          if (isIntag) {
            if (ch == TagEnd) {
              isIntag = false;
              CommandQueue.Enqueue(elmstr);
              elmstr = "";
            } else {
              elmstr += ch;
            }
          } else {
            if (ch == TagStart) {
              isIntag = true;
            } else {
              CurrentText += ch;
            }
          }
        }
      }
      // Empty and comment-only lines still advance the cursor.
      LineCursor++;
    }

    /// <summary>
    /// Expects a tag name followed by key="value" pairs separated by single spaces. Substring
    /// strips the first and last character of each value. For example, hsimage who="01" maps who to
    /// 01. Values cannot contain spaces, and the tag name is matched case-insensitively while keys
    /// are not. Unknown tags return false.
    /// </summary>
    private bool ParseTag( string tag ) {
      string[] tg = tag.Split(new char[] { ' ' });
      var dic = new Dictionary<string, string>();
      for (int i = 1; i < tg.Length; ++i) {
        var ln = tg[i].Split(new char[] { '=' });
        dic[ln[0]] = ln[1].Substring(1, ln[1].Length - 2);
      }
      bool isWaiting = false;
      tg[0] = tg[0].ToLower();
      switch (tg[0]) {
        case "wait":
          isWaiting = OnForceWait(dic);
          break;
        case "blname":
          isWaiting = OnSetName(dic);
          break;
        case "hsimage":
          isWaiting = OnSetCharacterImage(dic);
          break;
        case "showhsimage":
          isWaiting = OnShowingCharacterImage(dic);
          break;
        case "changehsimage":
          isWaiting = OnChangeCharacterImage(dic);
          break;
        case "hidehsimage":
          isWaiting = OnHidingCharacterImage(dic);
          break;
        case "remhsimage":
          isWaiting = OnRemoveCharacterImage(dic);
          break;
        case "evimage":
          isWaiting = OnSetEventImage(dic);
          break;
        case "remevimage":
          isWaiting = OnRemoveEventImage(dic);
          break;
        case "r":
          isWaiting = OnLineBreak();
          break;
        case "p":
          isWaiting = OnPause();
          break;
        case "cm":
          isWaiting = OnClearMessages();
          break;
        case "jump":
          isWaiting = OnJumpToOtherScenario(dic);
          break;
        case "gotoplay":
          isWaiting = OnGoToPlay();
          break;
        case "gototitle":
          isWaiting = OnGoToTitle();
          break;
        case "gotoendroll":
          isWaiting = OnGoToEndroll();
          break;
        case "setstage":
          isWaiting = OnSetStageLevel(dic);
          break;
        case "playbgm":
          isWaiting = OnPlayBgm(dic);
          break;
        default:
          isWaiting = false;
          break;
      }
      return isWaiting;
    }

    private void SetTextToTextPanel() {
      TextPanel.Text = CurrentText;
      CurrentText += "\n";
    }

    private bool OnLineBreak() {
      CurrentText += "\n";
      return true;
    }

    /// <summary>
    /// Returns false so nothing more is scanned this tick. The typing state now owns the text, and
    /// CurrentText starts empty for the next page.
    /// </summary>
    private bool OnPause() {
      WritingText = CurrentText.ToCharArray();
      WritingCursor = 0;
      CurrentText = "";
      IsWriting = true;
      return false;
    }

    /// <summary>
    /// When every character is shown, the conductor switches to waiting for input and reveals both
    /// buttons. The name panel is refreshed with each character.
    /// </summary>
    public void OnTickWriteText( float dt ) {
      if (WritingCursor >= WritingText.Length) {
        IsWriting = false;
        IsPausing = true;
        NextButton.Visible = true;
        SkipButton.Visible = true;
        return;
      }
      TimeFromBefore += dt;
      if (TimeFromBefore < TimeToWrite) {
        return;
      }
      TimeFromBefore = 0f;
      NamePanel.Text = CurrentName;
      TextPanel.Text += WritingText[WritingCursor++];
    }

    private bool OnSetName( Dictionary<string, string> elm ) {
      if (!elm.ContainsKey("name")) {
        return false;
      }
      CurrentName = elm["name"];
      return false;
    }

    /// <summary>
    /// Loads the image just off the left edge at x = -width and records its resting x. For example,
    /// a 200-wide image rests at 280, so its right edge meets 480. showhsimage then slides it in.
    /// </summary>
    private bool OnSetCharacterImage( Dictionary<string, string> elm ) {
      if (!elm.ContainsKey("who")) {
        return false;
      }
      string path = string.Format(CharacterImagePathFormat, elm["who"]);
      CharImage.LoadImage(path);
      CharImage.Alpha = 1f;
      CharImage.Visible = true;
      CharacterLastPositionX = CharacterRightLimitX - CharImage.Width;
      CharImage.SetPosition(CharImage.Width * -1f, CharacterLastPositionY);
      return false;
    }

    private bool OnShowingCharacterImage( Dictionary<string, string> elm ) {
      if (!CharImage.Visible) {
        return false;
      }
      float t = CharacterMoveDuration;
      if (elm.ContainsKey("time")) {
        // The time attribute is in milliseconds, so "750" gives 0.75 s; without it the move takes
        // 0.5 s.
        t = float.Parse(elm["time"]) / 1000f;
      }
      CharImage.Move(CharacterLastPositionX, CharacterLastPositionY, t);
      return false;
    }

    private bool OnHidingCharacterImage( Dictionary<string, string> elm ) {
      if (!CharImage.Visible) {
        return false;
      }
      float t = CharacterMoveDuration;
      if (elm.ContainsKey("time")) {
        t = float.Parse(elm["time"]) / 1000f;
      }
      // Hiding slides the image back to x = -width, where it began after hsimage.
      CharImage.Move(CharImage.Width * -1f, CharacterLastPositionY, t);
      return false;
    }

    /// <summary>
    /// Like hsimage, but places the image directly at its resting spot with no slide.
    /// </summary>
    private bool OnChangeCharacterImage( Dictionary<string, string> elm ) {
      if (!elm.ContainsKey("who")) {
        return false;
      }
      string path = string.Format(CharacterImagePathFormat, elm["who"]);
      CharImage.LoadImage(path);
      CharImage.Alpha = 1f;
      CharImage.Visible = true;
      CharacterLastPositionX = CharacterRightLimitX - CharImage.Width;
      CharImage.SetPosition(CharacterLastPositionX, CharacterLastPositionY);
      return false;
    }

    private bool OnRemoveCharacterImage( Dictionary<string, string> elm ) {
      CharImage.UnloadImage();
      return false;
    }

    /// <summary>
    /// The left and top attributes measure from the top-left corner and are converted to a
    /// bottom-up y. The scale is applied first, so Height includes it. For example, with a screen
    /// height of 544, a 100-high image and a top of 20, y = 544 - 120 = 424.
    /// </summary>
    private bool OnSetEventImage( Dictionary<string, string> elm ) {
      if (!elm.ContainsKey("storage")) {
        return false;
      }
      int layer = 0;
      if (elm.ContainsKey("layer")) {
        layer = int.Parse(elm["layer"]);
      }
      float left = 0f;
      if (elm.ContainsKey("left")) {
        left = float.Parse(elm["left"]);
      }
      float top = 0f;
      if (elm.ContainsKey("top")) {
        top = float.Parse(elm["top"]);
      }
      float sc = 1f;
      if (elm.ContainsKey("scale")) {
        sc = float.Parse(elm["scale"]);
      }
      string path = string.Format(AssetPathFormat, elm["storage"]);
      SubImages[layer].LoadImage(path);
      SubImages[layer].Alpha = 1f;
      SubImages[layer].SetScale(new Vector2(sc));
      SubImages[layer].SetPosition(left, Game.Instance.ScreenHeight - (SubImages[layer].Height + top));
      SubImages[layer].Visible = true;
      return false;
    }

    private bool OnRemoveEventImage( Dictionary<string, string> elm ) {
      int layer = 0;
      if (elm.ContainsKey("layer")) {
        layer = int.Parse(elm["layer"]);
      }
      SubImages[layer].UnloadImage();
      return false;
    }

    private bool OnForceWait( Dictionary<string, string> elm ) {
      if (!elm.ContainsKey("time")) {
        return false;
      }
      // Milliseconds to seconds: 500 gives 0.5. Everything else in TickConductor is held off until
      // the wait ends.
      WaitTime = float.Parse(elm["time"]) * 0.001f;
      WaitCount = 0f;
      IsForceWaiting = true;
      return false;
    }

    /// <summary>
    /// Clears only the panels; text already collected in CurrentText stays.
    /// </summary>
    private bool OnClearMessages() {
      NamePanel.Text = "";
      TextPanel.Text = "";
      return false;
    }

    public void OnTickForceWait( float dt ) {
      // The wait ends on the first tick after WaitCount reaches WaitTime, one tick later than the
      // time alone would suggest.
      if (WaitCount >= WaitTime) {
        IsForceWaiting = false;
        return;
      }
      WaitCount += dt;
    }

    private bool OnJumpToOtherScenario( Dictionary<string, string> elm ) {
      if (!elm.ContainsKey("id")) {
        return false;
      }
      Game.Instance.LoadTalkScene(elm["id"]);
      return true;
    }

    /// <summary>
    /// Sets a flag that TickConductor acts on once no wait, typing or input pause is active.
    /// </summary>
    private bool OnGoToPlay() {
      AudioManager.Instance.FadeOutBgm(1f);
      NamePanel.Text = "";
      TextPanel.Text = "";
      IsStandingByToPlay = true;
      return true;
    }

    private bool OnGoToTitle() {
      AudioManager.Instance.FadeOutBgm(1f);
      NamePanel.Text = "";
      TextPanel.Text = "";
      IsStandingByToReset = true;
      return true;
    }

    private bool OnGoToEndroll() {
      NamePanel.Text = "";
      TextPanel.Text = "";
      IsStandingByToEndroll = true;
      return true;
    }

    private bool OnSetStageLevel( Dictionary<string, string> elm ) {
      if (!elm.ContainsKey("level")) {
        return false;
      }
      Game.Instance.SetStageLevel(int.Parse(elm["level"]));
      return false;
    }

    private bool OnPlayBgm( Dictionary<string, string> elm ) {
      if (!elm.ContainsKey("storage")) {
        return false;
      }
      // The storage path here is relative to /Application/, while evimage paths are relative to
      // /Application/assets/.
      AudioManager.Instance.PlayNewBgm("/Application/" + elm["storage"], true);
      return false;
    }
  }

  /// <summary>
  /// Wraps a single sprite. The members read as zero and the setters do nothing while no image has
  /// been loaded or after it is unloaded.
  /// </summary>
  public class ScenarioImage : Node {
    private SpriteUV Face;
    public float Alpha {
      get { return (Face != null ? Face.Color.W : 0f); }
      set {
        if (Face == null) {
          return;
        }
        Face.Color.W = value;
      }
    }
    public float PosX { get { return (Face != null ? Face.Position.X : 0f); } }
    public float PosY { get { return (Face != null ? Face.Position.Y : 0f); } }
    public float Width { get { return (Face != null ? Face.Quad.S.X * Face.Scale.X : 0f); } }
    public float Height { get { return (Face != null ? Face.Quad.S.Y * Face.Scale.Y : 0f); } }

    public ScenarioImage() {
    }

    /// <summary>
    /// Any previous sprite is removed first. The quad is sized to the texture in pixels, and the
    /// node is hidden, so callers must set Visible afterwards.
    /// </summary>
    public void LoadImage( string path ) {
      if (Face != null) {
        RemoveChild(Face, true);
      }
      Face = GraphicManager.SpriteFromFile(path);
      Face.Quad.S = Face.TextureInfo.TextureSizef;
      Visible = false;
      AddChild(Face);
    }

    public void UnloadImage() {
      if (Face == null) {
        return;
      }
      RemoveChild(Face, true);
      Face = null;
    }

    public void SetPosition( float x, float y ) {
      if (Face == null) {
        return;
      }
      Face.Position = new Vector2(x, y);
    }

    public void SetScale( Vector2 sc ) {
      if (Face == null) {
        return;
      }
      Face.Scale = sc;
    }

    public void Move( float x, float y, float t ) {
      if (Face == null) {
        return;
      }
      // Runs a timed MoveTo action on the sprite; with no image loaded nothing moves.
      Face.RunAction(new MoveTo(new Vector2(x, y), t));
    }
  }
}
