/*
 * Keeps one controller that lives across scene loads and draws a list of GUI blocks in depth order
 * on every OnGUI pass. It fades blocks in and out with coroutines. A priority stack decides which
 * block may react to mouse and key events. Every Show method goes through DoShowBlock, and every
 * close goes through DoCloseBlock. A block's callback fires from FadeDone when its fade finishes.
 * Handlers on the processInput event run at most once per frame, and only when no block used an
 * event earlier in that frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUIController : MonoBehaviour
{
    /// <summary>
    /// This is the exception to the standard singleton. Do not instantiate into the level folder
    /// for different levels, this is an exception that is needed
    /// </summary>
    private static GUIController instance = null;
    /// <summary>
    /// Creates the controller from a Resources prefab when none exists yet. While the application
    /// is quitting it returns whatever is stored, which can be null.
    /// </summary>
    public static GUIController get {
        get
        {
            if (instance == null && !GameController.isApplicationQuitting)
            {
                instance = GameObject.Instantiate(Resources.Load("Standard/EditMode/GUIController", typeof(GUIController))) as GUIController;
                instance.Init();
            }
            return instance;
        }
    }

    /// <summary>
    /// Lets callers test for a controller without the lazy creation that get performs.
    /// </summary>
    public static bool exist
    {
        get
        {
            return instance != null;
        }
    }

    public GUISkin defaultSkin;

    [HideInInspector]
    public string lastTooltip = string.Empty;

    /// <summary>
    /// The list that OnGUI draws. Blocks shown while the object is active first sit in
    /// blocksWaitingToBeAdded until FadeBlockIn moves them here. While the stack is non-empty, only
    /// the block on top of priorityStack gets input.
    /// </summary>
    protected List<GUIBlock> blocks = new List<GUIBlock>();
    protected List<GUIBlock> blocksWaitingToBeAdded = new List<GUIBlock>();
    protected Stack<GUIBlock> priorityStack = new Stack<GUIBlock>();

    /// <summary>
    /// Limits sorting to at most once per frame.
    /// </summary>
    private int lastFrameSorted = -1;
    /// <summary>
    /// The frame in which input was last consumed, either by a block (a Used event), by BaseWindow,
    /// or by the processInput handlers.
    /// </summary>
    private int lastFrameInputWasProcessed = -1;

    /// <summary>
    /// The default fade length, in seconds, used for fading notifications.
    /// </summary>
    protected float timeForFading = 1.0f;

    public event ProcessInput processInput;

    /// <summary>
    /// A second controller destroys its own object. It is also disabled, so its OnGUI does not run
    /// before the deferred Destroy takes effect.
    /// </summary>
    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            this.enabled = false;
        }
        else
        {
            instance = this;
            instance.Init();
        }
    }

    /// <summary>
    /// Pending blocks in blocksWaitingToBeAdded are kept, so a FadeBlockIn that is already running
    /// still adds its block to the new list.
    /// </summary>
    public void Clear() {
        blocks = new List<GUIBlock>();
        priorityStack = new Stack<GUIBlock>();
        processInput = null;
    }

    public bool IsBlockOnTopOfStack(GUIBlock block) {
        return priorityStack.Count > 0 && priorityStack.Peek() == block;
    }

    /// <summary>
    /// Pushes without adding the block to blocks, and without checking whether it is already on the
    /// stack.
    /// </summary>
    public void PutBlockOnTopOfstack(GUIBlock block) {
        priorityStack.Push(block);
    }

    /// <summary>
    /// Called from both get and Awake, so the controller persists however it was created.
    /// </summary>
    private void Init()
    {
        DontDestroyOnLoad(instance);
    }

    public bool waitingForUser
    {
        get
        {
            return priorityStack.Count > 0;
        }
    }

    private void OnGUI()
    {
        if (defaultSkin != null) {
            GUI.skin = defaultSkin;
        }
        // DepthComparer sorts ascending, so blocks with higher depth draw later and appear on top.
        // Notifications use depth 100000 and fading notifications use 1000.
        if (Time.frameCount != lastFrameSorted && !Utilities.IsSorted(blocks, new GUIBlock.DepthComparer())) {
            blocks.Sort(new GUIBlock.DepthComparer());
            lastFrameSorted = Time.frameCount;
        }

        // When _HideGUI is set, no blocks are drawn, but the tooltip and input bookkeeping below
        // still run.
        if (!InfoController.get.IsVariableSet("_HideGUI"))
        {
            foreach (GUIBlock block in blocks)
            {
                // Each block's changes to GUI state are undone after it draws, so they cannot leak
                // into the next block.
                GUISkin cachedSkin = GUI.skin;
                Color cachedColor = GUI.color;
                Color cachedBackgroundColor = GUI.backgroundColor;
                Color cachedContentColor = GUI.contentColor;
                bool cachedEnabled = GUI.enabled;
                Matrix4x4 cachedMatrix = GUI.matrix;

                string cachedTooltip = GUI.tooltip;

                Color col = GUI.color;
                // A block that is not on top is dimmed by the camera fade. Example: block alpha
                // 0.5 and fade alpha 0.4 give 0.5 × 0.6 = 0.3. The top-of-stack block ignores the
                // fade and stays at 0.5.
                col.a = block.alpha * ( (priorityStack.Count > 0 && priorityStack.Peek() == block) ? 1.0f : (1.0f - CameraController.get.fadeColor.a));
                GUI.color = col;

                // With a priority stack, only its top block takes input. Without one, every block
                // does, unless a cutscene is running.
                block.processInput = false;
                if (priorityStack.Count > 0)
                {
                    if (priorityStack.Peek() == block)
                    {
                        block.processInput = true;
                    }
                }
                else if (!CameraController.get.cutscene)
                {
                    block.processInput = true;
                }


                // SetEvent turns mouse and key events into Ignore for a block that may not react.
                // RestoreEvent restores the original type, so the blocks after it still see the
                // event.
                block.SetEvent();
                block.Draw();
                block.RestoreEvent();

                // A block without input must not change the tooltip, so the value from before its
                // Draw is put back.
                if (!block.processInput)
                {
                    GUI.tooltip = cachedTooltip;
                }

                GUI.skin = cachedSkin;
                GUI.color = cachedColor;
                GUI.backgroundColor = cachedBackgroundColor;
                GUI.contentColor = cachedContentColor;
                GUI.enabled = cachedEnabled;
                GUI.matrix = cachedMatrix;
            }
        }

        // The tooltip is only final during repaint, so it is captured only then.
        if (Event.current.type == EventType.repaint)
        {
            lastTooltip = GUI.tooltip;
        }

        // An event that a block marked Used counts as input handled in this frame, which stops the
        // handlers below from running.
        if (Event.current.type == EventType.Used)
        {
            lastFrameInputWasProcessed = Time.frameCount;
        }

        // EventIsInput treats repaint as input too. When no block used an event, the handlers
        // therefore run once per frame, on the first input or repaint event.
        if (processInput != null) {
            if (EventIsInput(Event.current)) {
                if (lastFrameInputWasProcessed != Time.frameCount) {
                    lastFrameInputWasProcessed = Time.frameCount;
                    processInput();
                }
            }
        }
    }

    private bool EventIsInput(Event e)
    {
        return e.type == EventType.MouseDown || e.type == EventType.MouseUp || e.type == EventType.KeyDown || e.type == EventType.KeyUp || e.type == EventType.repaint;
    }

    public GUIBlock ShowBlock(DrawCustomBlock drawBlock) {
        return ShowBlock(drawBlock, 0);
    }

    public GUIBlock ShowBlock(DrawCustomBlock drawBlock, bool priority)
    {
        return ShowBlock(drawBlock, priority, 0);
    }

    public GUIBlock ShowBlock(DrawCustomBlock drawBlock, float time)
    {
        return ShowBlock(drawBlock, false, time);
    }

    public GUIBlock ShowBlock(DrawCustomBlock drawBlock, float time, Callback callback ) {
        return ShowBlock(drawBlock, false, time, callback);
    }

    public GUIBlock ShowBlock(DrawCustomBlock drawBlock, bool priority, float time)
    {
        return ShowBlock(drawBlock, priority, time, null);
    }

    /// <summary>
    /// Wraps the delegate in a CustomBlock. onFadingDone runs once the fade-in reaches full alpha.
    /// </summary>
    public GUIBlock ShowBlock(DrawCustomBlock drawBlock, bool priority, float time, Callback onFadingDone) {
        GUIBlock block = new CustomBlock(drawBlock);
        block.callback = onFadingDone;
        DoShowBlock(block, priority, time);
        return block;
    }

    /// <summary>
    /// A priority block is pushed at once, so input moves to it before it is even drawn. While the
    /// object is inactive, coroutines cannot run, so the block is added fully visible and its
    /// callback fires synchronously.
    /// </summary>
    protected void DoShowBlock(GUIBlock block, bool priority, float time)
    {
        if (priority) {
            priorityStack.Push(block);
        }

        if (this.gameObject.active) {
            this.blocksWaitingToBeAdded.Add(block);
            StartCoroutine(FadeBlockIn(block, time));
        }
        else
        {
            this.blocks.Add(block);
            block.alpha = 1;
            block.FadeDone();
        }
    }

    public void CloseBlock(GUIBlock block) {
        CloseBlock(block, 0, null );
    }

    public void CloseBlock(GUIBlock block, float time) {
        CloseBlock(block, time, null);
    }

    /// <summary>
    /// Replaces any callback set when the block was shown. The new one runs after the fade-out.
    /// </summary>
    public void CloseBlock(GUIBlock block, float time, Callback callback) {
        block.callback = callback;
        DoCloseBlock(block, time);
    }

    /// <summary>
    /// The block leaves the priority stack at once, wherever it sits in it, so input passes on
    /// while it is still fading.
    /// </summary>
    protected void DoCloseBlock(GUIBlock block, float time)
    {
        if (this.priorityStack.Contains(block))
        {
            Utilities.Remove(block, ref priorityStack);
        }
        if (this.gameObject.active)
        {
            StartCoroutine(FadeBlockOut(block, time));
        }
        else
        {
            this.blocksWaitingToBeAdded.Remove(block);
            this.blocks.Remove(block);
            block.FadeDone();
        }
    }

    /// <summary>
    /// The first yield delays adding the block until a later frame. A ShowBlock call made from
    /// inside a block's Draw therefore does not change blocks while OnGUI is iterating over it.
    /// </summary>
    private IEnumerator FadeBlockIn(GUIBlock block, float time)
    {
        yield return 0;

        float startTime = Time.realtimeSinceStartup;

        if (blocksWaitingToBeAdded.Contains(block))
        {
            blocksWaitingToBeAdded.Remove(block);
            this.blocks.Add(block);
        }

        while(block.alpha < 1) {
            yield return 0;
            // Example: with time = 0.5 and 0.25 s elapsed, alpha is 0.5. When time ≤ 0, alpha
            // jumps to 1 on the first pass.
            block.alpha = (time > 0)? Mathf.Clamp01((Time.realtimeSinceStartup - startTime)/time) : 1;
        }

        block.FadeDone();
    }

    /// <summary>
    /// Alpha falls linearly to 0. The block is removed from both lists one frame after alpha
    /// reaches 0, and then FadeDone runs.
    /// </summary>
    private IEnumerator FadeBlockOut(GUIBlock block, float time)
    {
        float startTime = Time.realtimeSinceStartup;

        do
        {
           block.alpha = (time > 0) ? Mathf.Clamp01(1 - (Time.realtimeSinceStartup - startTime) / time) : 0;
           yield return 0;
        } while (block.alpha > 0);

        blocksWaitingToBeAdded.Remove(block);
        blocks.Remove(block);
        block.FadeDone();
    }

    /// <summary>
    /// Waits until displayTimer − timeForFading seconds have passed, fades alpha from 1 to 0 over
    /// timeForFading, then closes the block with no further fade. Example from
    /// ShowFadingNotification: displayTime 2 plus a fade of 1 gives displayTimer 3, so the fade
    /// starts near 2 s and the block closes near 3 s.
    /// </summary>
    protected IEnumerator ColorTransition(GUIBlock block, float displayTimer, float timeForFading)
    {
        float timeUntilFade = Time.realtimeSinceStartup + displayTimer;

        while (timeUntilFade >= Time.realtimeSinceStartup + timeForFading)
        {
            yield return null;
        }
        float startTime = Time.realtimeSinceStartup;

        do
        {
           block.alpha = (timeForFading > 0) ? Mathf.Clamp01(1 - (Time.realtimeSinceStartup - startTime) / timeForFading) : 0;
           yield return 0;
        } while (block.alpha > 0);

        CloseBlock(block);
    }
    

    public GUIBlock ShowFadingNotification(string message, Rect rect) {
        return ShowFadingNotification(message, rect, 2);
    }

    public GUIBlock ShowFadingNotification(string message, Rect rect, float displayTime) {
        return ShowFadingNotification(message, rect, displayTime, true);
    }

    public GUIBlock ShowFadingNotification(string message, Rect rect, float displayTime, bool outline) {
        return ShowFadingNotification(message, rect, displayTime, outline, null, null, Color.clear, Color.clear);
    }

    public GUIBlock ShowFadingNotification(string message, Rect rect, float displayTime, bool outline, Texture2D image, Rect? imagePos) {
        return ShowFadingNotification(message, rect, displayTime, outline, image, imagePos, Color.clear, Color.clear);
    }

    public GUIBlock ShowFadingNotification(string message, Rect rect, float displayTime, bool outline, Color textColor, Color outlineColor) {
        return ShowFadingNotification(message, rect, displayTime, outline, null, null, textColor, outlineColor);
    }

    public GUIBlock ShowFadingNotification(string message, Rect rect, float displayTime, bool outline, Texture2D image, Rect? imagePos, Color textColor, Color outLineColor) {
        // Only one fading notification exists at a time, because the previous one is closed first.
        CloseFadingBlocks();
        GUIBlock block = new FadingNotification(message , outline, rect, outLineColor, textColor, image, imagePos );
        block.depth = 1000;
        DoShowBlock(block, false, 0.1f);
        StartCoroutine(ColorTransition(block, displayTime + timeForFading, timeForFading));
        return block;
    }

    private void CloseFadingBlocks() {
        // Matches only the exact FadingNotification type, not subclasses, and closes only the
        // first match.
        GUIBlock existing = blocks.Find( o => o.GetType() == typeof(FadingNotification) );
        if (existing != null) {
            CloseBlock(existing);
        }
    }

    /// <summary>
    /// Show a notification window on top of all other blocks.
    /// </summary>
    /// <param name="message">Message.</param>
    /// <param name="options">Options.</param>
    public GUIBlock ShowNotification(string message, params Notification.Option[] options) {
        return ShowNotification(message, string.Empty, options);
    }

    public GUIBlock ShowNotification(string message, string title, params Notification.Option[] options) {
        //Notifications need to show up on top on the stack
        //Each notification window should be an individual priority
        BaseWindow window = new Notification(message, title, options);
        window.depth = 100000; //To make sure it is ALWAYS on top
        DoShowBlock(window, true, 0.1f);
        return window;
    }

    public void ShowWindow(BaseWindow window) {
        // The int 0 converts to the float overload, so the window shows without priority and
        // without a fade.
        ShowWindow(window, 0);
    }
    
    public void ShowWindow(BaseWindow window, bool priority) {
        ShowWindow(window, priority, 0);
    }
    
    public void ShowWindow(BaseWindow window, float time) {
        ShowWindow(window, false, time);
    }
    
    public void ShowWindow(BaseWindow window, bool priority, float time) {
        DoShowBlock(window, priority, time);
    }
    
    public void CloseWindow(BaseWindow window) {
        CloseWindow(window, 0);
    }
    
    public void CloseWindow(BaseWindow window, float time) {
        // Does not touch the window's callback, so a callback set earlier still runs after the
        // fade-out.
        DoCloseBlock(window, time);
    }

    /// <summary>
    /// Unlike IsBlockOnTopOfStack, this returns true for any block when the priority stack is
    /// empty.
    /// </summary>
    public bool IsTopBlock(GUIBlock block) {
        if (priorityStack.Count>0) {
            if (priorityStack.Peek() == block) {
                return true;
            }
            else {
                return false;
            }
        } else {
            return true;
        }
    }

    public bool IsOnlyBlock( GUIBlock block ) {
        // Counts only drawn blocks. Blocks still waiting in blocksWaitingToBeAdded are not
        // included.
        return (blocks.Count == 1 && blocks[0] == block);
    }

    public bool AreBlocksOpen( List< GUIBlock > block ) {
        for (int i = 0; i < block.Count; i++) {
            if (blocks.Contains(block[i])) {
                return true;
            }
        }
        return false;
    }

    public bool IsBlockOpen(GUIBlock block) {
        return blocks.Contains(block);
    }

    public bool AreOnlyBlocksOpen( List< GUIBlock > block ) {
        // True only when the counts match and every given block is in blocks.
        if (blocks.Count == block.Count && block.TrueForAll(b => blocks.Contains(b))) {
            return true;
        }
        else {
            return false;
        }
    }

    public bool IsNotificationInStack()
    {
        foreach (GUIBlock block in blocks)
        {
            if (block is Notification)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Counts the drawn blocks, not the priority stack, despite its name.
    /// </summary>
    public int noOfBlocksInStack {
        get {
            return this.blocks.Count;
        }
    }
 
    public delegate void DrawCustomBlock(GUIBlock block);

    /// <summary>
    /// Base for everything the controller draws. alpha runs from 0 to 1 under the fades, depth
    /// orders drawing, and callback runs from FadeDone.
    /// </summary>
    public abstract class GUIBlock {

        public float alpha;
        public int depth;

        public bool enabled = true;
        public bool processInput = true;

        private EventType eventTypeCopy;
        private bool eventSaved = false;

        internal Callback callback;

        /// <summary>
        /// Suppresses only mouse and key events, and only for a block that is disabled, still
        /// fading (alpha below 1), or denied input.
        /// </summary>
        public void SetEvent()
        {
            if (Event.current.type == EventType.MouseUp || Event.current.type == EventType.MouseDown ||
                Event.current.type == EventType.KeyUp || Event.current.type == EventType.KeyDown)
            {
                if (!enabled || alpha < 1.0f || !processInput)
                {
                    eventTypeCopy = Event.current.type;
                    eventSaved = true;
                    Event.current.type = EventType.Ignore;
                }
            }
        }
        public void RestoreEvent()
        {
            if (eventSaved)
            {
                Event.current.type = eventTypeCopy;
                eventSaved = false;
            }
        }

        /// <summary>
        /// The callback is not cleared after running, so it can fire again on a later fade.
        /// </summary>
        public void FadeDone() {
            if (callback != null) {
                callback();
            }
        }

        public abstract void Draw();

        public class DepthComparer : IComparer<GUIBlock> {
            /// <summary>
            /// Orders by ascending depth. Equal depths are ordered by hash code.
            /// </summary>
            public int Compare(GUIBlock x, GUIBlock y) {
                if (x.depth < y.depth) {
                    return -1;
                }
                else if (x.depth > y.depth) {
                    return 1;
                }
                else {
                    return x.GetHashCode() - y.GetHashCode();
                }
            }
        }
    }

    /// <summary>
    /// Forwards drawing to the delegate, passing itself so the delegate can read its alpha or close
    /// it.
    /// </summary>
    public class CustomBlock : GUIBlock {
        public DrawCustomBlock drawBlock;

        public CustomBlock(DrawCustomBlock drawBlock) {
            this.drawBlock = drawBlock;
        }

        public override void Draw() {
            drawBlock(this);
        }
    }

    /// <summary>
    /// Each window takes a unique id from a static counter and uses it as its GUILayout.Window id.
    /// The stack-trace check keeps GUI.skin only when the window is built during an OnGUI call.
    /// Otherwise no skin is stored, and the skin current at draw time applies.
    /// </summary>
    public abstract class BaseWindow : GUIBlock {
        private static int nextID = 0;
        protected string title;
        private readonly int id;
        private Rect rect;
        private GUISkin skin;

        public BaseWindow() : this(string.Empty) {
        }

        public BaseWindow(string title) {
            id = nextID++;
            this.title = title;
            this.rect = new Rect();
            System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace(true);
            bool fromOnGUI = false;
            for (int i = 0; i < st.FrameCount; i++) {
                System.Diagnostics.StackFrame sf = st.GetFrame(i);
                if (sf.GetMethod().Name == "OnGUI") {
                    fromOnGUI = true;
                    break;
                }
            }
            skin = fromOnGUI ? GUI.skin : null;
        }

        public sealed override void Draw()
        {
            if (skin != null)
            {
                GUI.skin = skin;
            }
			// Shrinks windows on smaller screens around the screen centre. Example: 1280×720 fails
			// the 768 height check and gets 0.55. 1920×1080 gets 0.7. 2560×1600 stays at 1.
			float scale = 1;
			
			if (Screen.width < 1024 || Screen.height < 768)
				scale = 0.55f;
			else if (Screen.width < 2048 || Screen.height < 1536)
				scale = 0.7f;
			
			GUIUtility.ScaleAroundPivot(Vector2.one * scale, new Vector2(Screen.width/2f,Screen.height/2f));

            // Stores the flag that the controller set for this pass, so that BaseDoWindow, run by
            // Unity as the window function, can reapply it.
            cachedProcessInput = processInput;

            rect = GUILayout.Window(id, rect, BaseDoWindow, title);

            if (Event.current.type == EventType.repaint) {
                // On the first repaint, the window is centred in the camera's screen rect.
                // Example: x 0, width 1000 and a 400-wide window give x = 300. The window takes
                // focus only if it may take input.
                if (firstDraw) {
                    Rect screenRect = CameraController.get.screenRect;
                    rect.x = screenRect.x + (screenRect.width - rect.width)/2;
                    rect.y = screenRect.y + (screenRect.height - rect.height)/2;
                    if (processInput) {
                        GUI.FocusWindow(id);
                        GUI.BringWindowToFront(id);
                    }
                    firstDraw = false;
                }

                // Zeroing the size makes GUILayout fit the window to its content again on the next
                // layout pass.
                rect.width = 0;
                rect.height = 0;
            }

        }

        private bool firstDraw = true;
        private bool cachedProcessInput = true;

        /// <summary>
        /// Applies the same event suppression to the window's contents. An event used inside the
        /// window marks the frame as handled, so the controller's processInput handlers are skipped
        /// for that frame.
        /// </summary>
        private void BaseDoWindow(int windowID) {
            processInput = cachedProcessInput;
            SetEvent();
            DoWindow(windowID);
            if (Event.current.type == EventType.Used) {
                //update the lastframe game causes an input to happen
                GUIController.get.lastFrameInputWasProcessed = Time.frameCount;
            }
            RestoreEvent();
        }

        protected abstract void DoWindow(int windowID);
    }
}
