/*
 * Abstract base for IMGUI overlay windows: subclasses supply Id, Title, Initialize and
 * DrawContent, and this class handles visibility, drawing and mouse-driven resizing. Show and Hide
 * flip IsVisible, log through UIManager.Logger when a Manager is set, and then call the OnShow or
 * OnHide hook. On each call, Draw hands WindowRect to GUILayout.Window. Its callback handles the
 * toggle key, the title bar, the content and title-bar dragging, and Draw then draws the handles
 * of resizable windows inside a group placed at WindowRect. A left press on a handle records the
 * resize mode, start point, start size and start position, and each later call to Update
 * recomputes WindowRect from the mouse until the button is released, so resizing needs both Draw
 * and Update to be called. Handle and cursor textures are generated on first use and cached in fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace galdafen.UI.Core
{
    /// <summary>
    /// Base class for UI windows
    /// </summary>
    public abstract class UIWindow
    {
        /// <summary>
        /// Unique identifier for the window
        /// </summary>
        public abstract string Id { get; }

        /// <summary>
        /// Display title for the window
        /// </summary>
        public abstract string Title { get; }

        /// <summary>
        /// Initialize the window with the UI manager reference
        /// </summary>
        /// <param name="manager">Reference to the UI manager</param>
        public abstract void Initialize(UIManager manager);

        /// <summary>
        /// Draw the content of the window
        /// </summary>
        protected abstract void DrawContent();

        /// <summary>
        /// Whether the window is currently visible
        /// </summary>
        public bool IsVisible { get; private set; }

        /// <summary>
        /// The rectangle of the window
        /// </summary>
        protected Rect WindowRect;

        /// <summary>
        /// Whether the window is currently being dragged
        /// </summary>
        protected bool IsDragging { get; private set; }

        /// <summary>
        /// The position where the drag started
        /// </summary>
        private Vector2 _dragOffset;

        /// <summary>
        /// Whether the window can be resized
        /// </summary>
        protected virtual bool IsResizable { get; } = false;
        
        /// <summary>
        /// Whether the window is currently being resized
        /// </summary>
        protected bool IsResizing { get; private set; } = false;
        

        
        /// <summary>
        /// The position where the resize started
        /// </summary>
        private Vector2 _resizeStartPos;
        
        /// <summary>
        /// The size of the window when resize started
        /// </summary>
        private Vector2 _resizeStartSize;

        /// <summary>
        /// The position of the window when resize started
        /// </summary>
        private Vector2 _resizeStartWindowPos;

        // Window specific size constraints
        protected Vector2 MinSize { get; set; } = new Vector2(200, 150);
        /// <summary>
        /// ApplyResizing applies both limits while a handle is dragged, and ClampWindowPosition
        /// applies them again, so with the defaults a window stays between 200×150 and 800×600.
        /// Keep each MinSize component no larger than the matching MaxSize component, because the
        /// two are passed as the lower and upper bounds of Mathf.Clamp.
        /// </summary>
        protected Vector2 MaxSize { get; set; } = new Vector2(800, 600);
        
        // Resize handle constants
        private const int ResizeHandleSize = 12;
        /// <summary>
        /// Corner zones are ResizeHandleSize square and edge strips are ResizeEdgeThickness deep.
        /// Edge strips run between the corners, so on a 300-wide window the top strip spans x = 12
        /// to 288.
        /// </summary>
        private const int ResizeEdgeThickness = 8;

        /// <summary>
        /// Current active resize mode
        /// </summary>
        private ResizeMode _currentResizeMode = ResizeMode.None;
        
        /// <summary>
        /// The texture used for the resize handle
        /// </summary>
        private Texture2D _resizeTexture;
        
        /// <summary>
        /// The texture used for the horizontal resize handle
        /// </summary>
        private Texture2D _horizontalResizeTexture;
        
        /// <summary>
        /// The texture used for the vertical resize handle
        /// </summary>
        private Texture2D _verticalResizeTexture;
        
        /// <summary>
        /// The cursor textures for different resize directions
        /// </summary>
        private Dictionary<CursorType, Texture2D> _cursorTextures;
        
        /// <summary>
        /// The corner textures for different resize directions
        /// </summary>
        private Dictionary<string, Texture2D> _cornerTextures;

        /// <summary>
        /// Reference to the UI manager
        /// </summary>
        protected UIManager Manager { get; set; }

        /// <summary>
        /// Show the window
        /// </summary>
        public virtual void Show()
        {
            // Visibility is set before the hook runs, so an OnShow override already sees IsVisible
            // as true.
            IsVisible = true;
            if (Manager != null)
            {
                // Logging depends on Manager being set even though the logger is reached
                // statically, so a window without a Manager changes visibility without logging.
                UIManager.Logger?.LogInfo($"Window '{Id}' visibility set to visible");
            }
            OnShow();
        }

        /// <summary>
        /// Hide the window
        /// </summary>
        public virtual void Hide()
        {
            // Mirrors Show: IsVisible is false before OnHide runs, and from the next call Draw
            // returns early.
            IsVisible = false;
            if (Manager != null)
            {
                UIManager.Logger?.LogInfo($"Window '{Id}' visibility set to hidden");
            }
            OnHide();
        }

        /// <summary>
        /// Update the window
        /// </summary>
        public virtual void Update()
        {
            // Handle ongoing resizing
            if (IsResizing && IsResizable)
            {
                // Use screen coordinates directly to ensure we're using the same coordinate system
                Vector2 newMousePos = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
                // The position is rebuilt on every call from Input.mousePosition with y flipped to
                // top-down, the same space _resizeStartPos was captured in. The delta is measured
                // from the press point, not from the previous call: a press at (500,300) with the
                // mouse now at (540,310) gives (40,10) however many frames have passed, so sizes
                // do not drift.
                Vector2 delta = newMousePos - _resizeStartPos;
                
                // Calculate the new window size based on the resize direction
                ApplyResizing(delta);
                
                // Ensure the window doesn't move off-screen
                ClampWindowPosition();
            }
            
            // Handle resize mouse release
            if (IsResizing && Input.GetMouseButtonUp(0))
            {
                // Release is checked after the resize step, so the frame on which the button comes
                // up still applies its delta. Resetting the mode also switches off the edge
                // highlights that depend on _currentResizeMode.
                IsResizing = false;
                _currentResizeMode = ResizeMode.None;
            }
        }

        /// <summary>
        /// Draw the window
        /// </summary>
        public virtual void Draw()
        {
            // A hidden window skips its GUILayout.Window call entirely, so its B-key handling and
            // close button do not run either.
            if (!IsVisible)
            {
                // Random.value < 0.001 limits this message to roughly one call in a thousand, so
                // repeated calls while hidden do not flood the log.
                if (Manager != null && UnityEngine.Random.value < 0.001f) 
                {
                    UIManager.Logger?.LogInfo($"Window '{Id}' not drawn because it's not visible");
                }
                return;
            }
            
            // Safety check - ensure Manager and Theme are valid
            if (Manager == null || Manager.Theme == null)
            {
                // The Theme supplies the window style and the WindowTitleHeight used for the drag
                // area, so nothing is drawn without it. This warning goes to Unity's Debug log,
                // not to UIManager.Logger.
                Debug.LogWarning($"Cannot draw window {Id}: Manager or Theme is null");
                return;
            }

            // Wrap in try-catch to handle any potential errors
            try
            {
                // Get window style from theme
                GUIStyle style = Manager.Theme.GetWindowStyle();
                
                // Draw the window using GUILayout.Window
                WindowRect = GUILayout.Window(
                    GetHashCode(),
                    WindowRect,
                    DrawWindowContents,
                    Title,
                    style);
                
                // Draw custom resize handle outside the window function
                if (IsResizable)
                {
                    // The window id given to Unity is this object's GetHashCode(), which keeps
                    // each instance's id the same across calls. GUILayout.Window returns the rect
                    // after any drag, and that rect is stored before the group opens, so the
                    // handles follow the window in the same pass. Inside the group, coordinates
                    // are local to the window, which is why every handle rect starts at (0,0) and
                    // is built from WindowRect.width and height.
                    GUI.BeginGroup(WindowRect);
                    DrawResizeHandle();
                    GUI.EndGroup();
                }
            }
            catch (Exception ex)
            {
                // Failures are logged with message and stack trace instead of being rethrown, so
                // the exception never propagates to Draw's caller.
                if (Manager != null)
                {
                    UIManager.Logger?.LogError($"Error drawing window {Id}: {ex.Message}");
                    UIManager.Logger?.LogError($"Stack Trace: {ex.StackTrace}");
                }
                else
                {
                    // Without a Manager only the message is logged, not the stack trace.
                    Debug.LogError($"Error drawing window {Id}: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Draw the window contents
        /// </summary>
        /// <param name="windowId">The window ID</param>
        protected virtual void DrawWindowContents(int windowId)
        {
            // Handle key presses
            HandleKeyPresses();

            // Draw title bar with close button
            DrawTitleBar();

            // Begin vertical group for content
            GUILayout.BeginVertical();

            // Draw the actual content implemented by derived classes
            DrawContent();

            // End vertical group
            GUILayout.EndVertical();

            // Make the window draggable by the title bar area
            GUI.DragWindow(new Rect(0, 0, WindowRect.width, Manager.Theme.WindowTitleHeight));
            
            // Handle custom window dragging
            if (Event.current.type == EventType.MouseDown && Event.current.button == 0)
            {
                Rect titleBarRect = new Rect(0, 0, WindowRect.width, Manager.Theme.WindowTitleHeight);
                if (titleBarRect.Contains(Event.current.mousePosition))
                {
                    _dragOffset = Event.current.mousePosition;
                }
            }
        }

        /// <summary>
        /// Handle key presses for the window
        /// </summary>
        protected virtual void HandleKeyPresses()
        {
            // Get current event
            Event currentEvent = Event.current;

            // Check for key presses if we have an event
            if (currentEvent != null && currentEvent.type == EventType.KeyDown)
            {
                // Toggle UI visibility with B key
                if (currentEvent.keyCode == KeyCode.B)
                {
                    // Check if Manager is available
                    if (Manager != null)
                    {
                        // The B key is read from this window's own GUI events, so it only works
                        // while the window's contents are drawn, that is, while it is visible.
                        // What toggling does is left to the manager.
                        Manager.HandleToggleKeyPress();
                        // Use() marks the event as consumed, so controls drawn later in the same
                        // event, such as a text field in DrawContent, do not also react to the B
                        // key.
                        currentEvent.Use();
                    }
                }
            }
        }

        /// <summary>
        /// Draw the title bar
        /// </summary>
        protected virtual void DrawTitleBar()
        {
            // Begin horizontal group for title bar
            GUILayout.BeginHorizontal();
            
            // Add some space to push buttons to the right
            GUILayout.FlexibleSpace();
            
            // Close button
            if (GUILayout.Button("X", GUILayout.Width(20), GUILayout.Height(20)))
            {
                // Only the window whose Id is exactly "MainWindow" closes through
                // Manager.ToggleVisibility. Every other window is hidden through
                // Manager.HideWindow(Id), or by calling Hide directly when there is no Manager.
                if (Id == "MainWindow")
                {
                    // Special case for main window - use ToggleVisibility instead of Hide
                    Manager.ToggleVisibility();
                }
                else
                {
                    if (Manager != null)
                    {
                        Manager.HideWindow(Id);
                    }
                    else
                    {
                        // Fallback to direct Hide call if Manager is null
                        Hide();
                    }
                }
            }
            
            // End horizontal group
            GUILayout.EndHorizontal();
        }

        /// <summary>
        /// Draw the resize handle in the corners of the window
        /// </summary>
        protected virtual void DrawResizeHandle()
        {
            // Returns at once for non-resizable windows, including when called from somewhere
            // other than Draw.
            if (!IsResizable) return;
            
            // Get current event
            Event currentEvent = Event.current;
            // The eight zones are registered corners first. The first zone that takes a left press
            // calls Use(), which turns the event into EventType.Used, so later zones no longer see
            // a MouseDown and a corner wins where its enlarged hit area overlaps an edge's. The
            // handle visuals are drawn after the zones, and the cursor is updated last.
            if (currentEvent == null) return;
            
            // Define resize zones (corners and edges)
            
            // Top-left corner
            DefineResizeArea(new Rect(0, 0, ResizeHandleSize, ResizeHandleSize), ResizeMode.TopLeft, CursorType.ResizeUpLeft);
            
            // Top-right corner
            DefineResizeArea(new Rect(WindowRect.width - ResizeHandleSize, 0, ResizeHandleSize, ResizeHandleSize), ResizeMode.TopRight, CursorType.ResizeUpRight);
            
            // Bottom-left corner
            DefineResizeArea(new Rect(0, WindowRect.height - ResizeHandleSize, ResizeHandleSize, ResizeHandleSize), ResizeMode.BottomLeft, CursorType.ResizeUpRight);
            
            // Bottom-right corner
            DefineResizeArea(new Rect(WindowRect.width - ResizeHandleSize, WindowRect.height - ResizeHandleSize, ResizeHandleSize, ResizeHandleSize), ResizeMode.BottomRight, CursorType.ResizeUpLeft);

            // Define edge areas
            // Top edge
            DefineResizeArea(new Rect(ResizeHandleSize, 0, WindowRect.width - ResizeHandleSize * 2, ResizeEdgeThickness), ResizeMode.Top, CursorType.ResizeVertical);
            
            // Bottom edge
            DefineResizeArea(new Rect(ResizeHandleSize, WindowRect.height - ResizeEdgeThickness, WindowRect.width - ResizeHandleSize * 2, ResizeEdgeThickness), ResizeMode.Bottom, CursorType.ResizeVertical);
            
            // Left edge
            DefineResizeArea(new Rect(0, ResizeHandleSize, ResizeEdgeThickness, WindowRect.height - ResizeHandleSize * 2), ResizeMode.Left, CursorType.ResizeHorizontal);
            
            // Right edge
            DefineResizeArea(new Rect(WindowRect.width - ResizeEdgeThickness, ResizeHandleSize, ResizeEdgeThickness, WindowRect.height - ResizeHandleSize * 2), ResizeMode.Right, CursorType.ResizeHorizontal);
            
            // Draw visual resize handles
            DrawResizeHandleVisuals();
            
            // Update cursor based on hover
            UpdateResizeCursor();
        }
        
        /// <summary>
        /// Draw visual elements for resize handles
        /// </summary>
        private void DrawResizeHandleVisuals()
        {
            // Store original color
            Color originalColor = GUI.color;
            
            // Set a subtle color for normal state (semi-transparent white)
            Color normalColor = new Color(1f, 1f, 1f, 0.2f);
            
            // Set a more visible color for hover state
            Color hoverColor = new Color(1f, 1f, 1f, 0.6f);
            
            Event currentEvent = Event.current;
            // Without a current event there is no mouse position to test hover against, so nothing
            // is drawn. GUI.color has not been changed yet at this point.
            if (currentEvent == null) return;
            
            // Draw window edges outlines
            GUI.color = new Color(1f, 1f, 1f, 0.15f);
            // GUI.color tints DrawTexture, so the white texture becomes a faint frame at 15%
            // alpha, ResizeEdgeThickness deep, drawn on every pass. The left and right strips
            // start 8 px down and stop 8 px short of the bottom, so they do not overlap the top
            // and bottom strips.
            GUI.DrawTexture(new Rect(0, 0, WindowRect.width, ResizeEdgeThickness), Texture2D.whiteTexture); // Top
            GUI.DrawTexture(new Rect(0, WindowRect.height - ResizeEdgeThickness, WindowRect.width, ResizeEdgeThickness), Texture2D.whiteTexture); // Bottom
            GUI.DrawTexture(new Rect(0, ResizeEdgeThickness, ResizeEdgeThickness, WindowRect.height - ResizeEdgeThickness * 2), Texture2D.whiteTexture); // Left
            GUI.DrawTexture(new Rect(WindowRect.width - ResizeEdgeThickness, ResizeEdgeThickness, ResizeEdgeThickness, WindowRect.height - ResizeEdgeThickness * 2), Texture2D.whiteTexture); // Right
            
            // Draw bottom-right resize handle
            Rect bottomRightHandle = new Rect(
                WindowRect.width - ResizeHandleSize,
                WindowRect.height - ResizeHandleSize,
                ResizeHandleSize,
                ResizeHandleSize
            );
            
            // Check if mouse is over this handle using the event's mousePosition
            bool isBottomRightHovering = bottomRightHandle.Contains(currentEvent.mousePosition);
            // The bottom-right grip is the only handle that is always shown: 20% alpha normally
            // and 60% while hovered, drawn with the striped texture.
            GUI.color = isBottomRightHovering ? hoverColor : normalColor;
            // The texture is built on the first call only; later passes reuse the cached one.
            GUI.DrawTexture(bottomRightHandle, CreateResizeTexture());
            
            // Draw bottom edge resize handle
            Rect bottomEdgeHandle = new Rect(
                ResizeHandleSize,
                WindowRect.height - ResizeEdgeThickness,
                WindowRect.width - ResizeHandleSize * 2,
                ResizeEdgeThickness
            );
            
            // Check if mouse is over this handle or if we're resizing in a way that affects this edge
            bool isBottomEdgeHovering = bottomEdgeHandle.Contains(currentEvent.mousePosition) ||
                                       (IsResizing && (_currentResizeMode == ResizeMode.Bottom || 
                                                      _currentResizeMode == ResizeMode.BottomLeft || 
                                                      _currentResizeMode == ResizeMode.BottomRight));
            
            // An edge is drawn only while it is hovered or while a resize that moves that side is
            // active, so the highlight stays on during a drag even after the mouse leaves the
            // strip. A BottomRight drag, for example, lights both the bottom and the right edge.
            if (isBottomEdgeHovering)
            {
                GUI.color = hoverColor;
                // The 64×8 texture is stretched over the whole strip, so its single bright row
                // shows as a thin line along the edge.
                GUI.DrawTexture(bottomEdgeHandle, CreateHorizontalResizeTexture());
            }
            
            // Draw right edge resize handle
            Rect rightEdgeHandle = new Rect(
                WindowRect.width - ResizeEdgeThickness,
                ResizeHandleSize,
                ResizeEdgeThickness,
                WindowRect.height - ResizeHandleSize * 2
            );
            
            // Check if mouse is over this handle or if we're resizing in a way that affects this edge
            bool isRightEdgeHovering = rightEdgeHandle.Contains(currentEvent.mousePosition) ||
                                      (IsResizing && (_currentResizeMode == ResizeMode.Right || 
                                                     _currentResizeMode == ResizeMode.TopRight || 
                                                     _currentResizeMode == ResizeMode.BottomRight));
            
            if (isRightEdgeHovering)
            {
                GUI.color = hoverColor;
                // The side edges use the 8×64 texture, whose single bright column is stretched
                // down the strip.
                GUI.DrawTexture(rightEdgeHandle, CreateVerticalResizeTexture());
            }
            
            // Draw left edge resize handle
            Rect leftEdgeHandle = new Rect(
                0,
                ResizeHandleSize,
                ResizeEdgeThickness,
                WindowRect.height - ResizeHandleSize * 2
            );
            
            // Check if mouse is over this handle or if we're resizing in a way that affects this edge
            bool isLeftEdgeHovering = leftEdgeHandle.Contains(currentEvent.mousePosition) ||
                                     (IsResizing && (_currentResizeMode == ResizeMode.Left || 
                                                    _currentResizeMode == ResizeMode.TopLeft || 
                                                    _currentResizeMode == ResizeMode.BottomLeft));
            
            if (isLeftEdgeHovering)
            {
                GUI.color = hoverColor;
                GUI.DrawTexture(leftEdgeHandle, CreateVerticalResizeTexture());
            }
            
            // Draw top edge resize handle
            Rect topEdgeHandle = new Rect(
                ResizeHandleSize,
                0,
                WindowRect.width - ResizeHandleSize * 2,
                ResizeEdgeThickness
            );
            
            // Check if mouse is over this handle or if we're resizing in a way that affects this edge
            bool isTopEdgeHovering = topEdgeHandle.Contains(currentEvent.mousePosition) ||
                                    (IsResizing && (_currentResizeMode == ResizeMode.Top || 
                                                   _currentResizeMode == ResizeMode.TopLeft || 
                                                   _currentResizeMode == ResizeMode.TopRight));
            
            if (isTopEdgeHovering)
            {
                GUI.color = hoverColor;
                GUI.DrawTexture(topEdgeHandle, CreateHorizontalResizeTexture());
            }
            
            // Draw corner visual indicators
            // Top-left corner
            Rect topLeftCorner = new Rect(0, 0, ResizeHandleSize, ResizeHandleSize);
            // Corner outlines follow the same rule, and each corner is lit only by its own mode.
            // There is no block for the bottom-right corner because its striped grip is already
            // drawn above.
            if (topLeftCorner.Contains(currentEvent.mousePosition) || 
                (IsResizing && _currentResizeMode == ResizeMode.TopLeft))
            {
                GUI.color = hoverColor;
                // The two flags select this corner's mirrored copy: (false,false) here,
                // (true,false) for top-right and (false,true) for bottom-left.
                GUI.DrawTexture(topLeftCorner, CreateCornerTexture(false, false));
            }
            
            // Top-right corner
            Rect topRightCorner = new Rect(WindowRect.width - ResizeHandleSize, 0, ResizeHandleSize, ResizeHandleSize);
            if (topRightCorner.Contains(currentEvent.mousePosition) || 
                (IsResizing && _currentResizeMode == ResizeMode.TopRight))
            {
                GUI.color = hoverColor;
                GUI.DrawTexture(topRightCorner, CreateCornerTexture(true, false));
            }
            
            // Bottom-left corner
            Rect bottomLeftCorner = new Rect(0, WindowRect.height - ResizeHandleSize, ResizeHandleSize, ResizeHandleSize);
            if (bottomLeftCorner.Contains(currentEvent.mousePosition) || 
                (IsResizing && _currentResizeMode == ResizeMode.BottomLeft))
            {
                // Each highlight leaves GUI.color changed, which is why the original colour is put
                // back once all handles are drawn.
                GUI.color = hoverColor;
                GUI.DrawTexture(bottomLeftCorner, CreateCornerTexture(false, true));
            }
            
            // Restore original color
            GUI.color = originalColor;
        }
        
        /// <summary>
        /// Define a resize area and handle events for it
        /// </summary>
        /// <param name="rect">The rectangle of the resize area</param>
        /// <param name="mode">The resize mode for this area</param>
        /// <param name="cursorType">The cursor type to use for this area</param>
        private void DefineResizeArea(Rect rect, ResizeMode mode, CursorType cursorType)
        {
            // Use direct screen coordinates for mouse events
            Event currentEvent = Event.current;
            
            // Extend the hit area slightly beyond the visible area for easier grabbing
            Rect hitRect = rect;
            // Each hit rect grows by ResizeEdgeThickness outward on the sides its mode controls.
            // On a 300×200 window the top edge (12,0,276,8) becomes (12,-8,276,16), and the
            // bottom-right corner (288,188,12,12) becomes (288,188,20,20). These coordinates are
            // local to the group opened in Draw.
            switch (mode)
            {
                case ResizeMode.Top:
                    hitRect.y -= ResizeEdgeThickness;
                    hitRect.height += ResizeEdgeThickness;
                    break;
                case ResizeMode.Bottom:
                    hitRect.height += ResizeEdgeThickness;
                    break;
                case ResizeMode.Left:
                    hitRect.x -= ResizeEdgeThickness;
                    hitRect.width += ResizeEdgeThickness;
                    break;
                case ResizeMode.Right:
                    hitRect.width += ResizeEdgeThickness;
                    break;
                // Corners grow outward on both of their sides, so every corner's hit area is 20×20
                // with 8 px lying outside the window on each outer side.
                case ResizeMode.TopLeft:
                    hitRect.x -= ResizeEdgeThickness;
                    hitRect.y -= ResizeEdgeThickness;
                    hitRect.width += ResizeEdgeThickness;
                    hitRect.height += ResizeEdgeThickness;
                    break;
                case ResizeMode.TopRight:
                    hitRect.y -= ResizeEdgeThickness;
                    hitRect.width += ResizeEdgeThickness;
                    hitRect.height += ResizeEdgeThickness;
                    break;
                case ResizeMode.BottomLeft:
                    hitRect.x -= ResizeEdgeThickness;
                    hitRect.width += ResizeEdgeThickness;
                    hitRect.height += ResizeEdgeThickness;
                    break;
                case ResizeMode.BottomRight:
                    hitRect.width += ResizeEdgeThickness;
                    hitRect.height += ResizeEdgeThickness;
                    break;
            }
            
            // Check if mouse is in this area using direct screen coordinates
            if (hitRect.Contains(currentEvent.mousePosition))
            {
                // Handle mouse down event directly
                if (currentEvent.type == EventType.MouseDown && currentEvent.button == 0)
                {
                    // Start resize operation
                    IsResizing = true;
                    // Mode, start point, start size and start position are captured together.
                    // Update reads them on every call until the button is released, and
                    // ApplyResizing derives every new size and position from them.
                    _currentResizeMode = mode;
                    // The start point comes from Input.mousePosition with y flipped, not from the
                    // event's window-local mousePosition, because Update compares it with
                    // Input.mousePosition. Mixing the two spaces would offset the delta by the
                    // window's position on screen.
                    _resizeStartPos = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
                    _resizeStartSize = new Vector2(WindowRect.width, WindowRect.height);
                    _resizeStartWindowPos = new Vector2(WindowRect.x, WindowRect.y);
                    
                    // Consume the event
                    currentEvent.Use();
                }
            }
        }
        
        /// <summary>
        /// Create the resize handle texture
        /// </summary>
        /// <returns>A texture for the resize handle</returns>
        private Texture2D CreateResizeTexture()
        {
            // Create a texture if it doesn't exist yet
            if (_resizeTexture == null)
            {
                // Created once and cached in _resizeTexture for all later passes. A pixel is lit
                // at 70% alpha when x + y is a multiple of 3 and greater than 6, which gives
                // diagonal stripes and leaves the triangle with x + y ≤ 6 transparent. For
                // example, (4,5) is lit because 9 % 3 == 0, and (3,3) is not because 6 is not
                // greater than 6.
                _resizeTexture = new Texture2D(ResizeHandleSize, ResizeHandleSize);
                // SetPixels expects exactly width × height entries.
                Color[] pixels = new Color[ResizeHandleSize * ResizeHandleSize];
                
                // Fill with a pattern
                for (int y = 0; y < ResizeHandleSize; y++)
                {
                    for (int x = 0; x < ResizeHandleSize; x++)
                    {
                        // Draw diagonal lines
                        if ((x + y) % 3 == 0 && x + y > 6)
                        {
                            pixels[y * ResizeHandleSize + x] = new Color(1f, 1f, 1f, 0.7f);
                        }
                        else
                        {
                            pixels[y * ResizeHandleSize + x] = Color.clear;
                        }
                    }
                }
                
                // SetPixels changes only the CPU copy; Apply uploads it so the texture draws with
                // the pattern.
                _resizeTexture.SetPixels(pixels);
                _resizeTexture.Apply();
            }
            
            return _resizeTexture;
        }
        
        /// <summary>
        /// Create horizontal resize texture (for top and bottom edges)
        /// </summary>
        /// <returns>A texture for horizontal resizing</returns>
        private Texture2D CreateHorizontalResizeTexture()
        {
            if (_horizontalResizeTexture == null)
            {
                // Built once into _horizontalResizeTexture. Of its 64×8 pixels only row height / 2
                // = 4 is lit at 70% alpha, so when DrawTexture stretches it over an edge strip it
                // shows as a single thin line.
                int width = 64;
                int height = ResizeEdgeThickness;
                
                _horizontalResizeTexture = new Texture2D(width, height);
                // The array length must equal width × height for SetPixels, which the index y *
                // width + x fills row by row.
                Color[] pixels = new Color[width * height];
                
                // Fill with a horizontal resize pattern
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        // Draw lines that indicate horizontal resizing
                        if (y == height / 2)
                        {
                            pixels[y * width + x] = new Color(1f, 1f, 1f, 0.7f);
                        }
                        else
                        {
                            pixels[y * width + x] = Color.clear;
                        }
                    }
                }
                
                _horizontalResizeTexture.SetPixels(pixels);
                _horizontalResizeTexture.Apply();
            }
            
            return _horizontalResizeTexture;
        }
        
        /// <summary>
        /// Create vertical resize texture (for left and right edges)
        /// </summary>
        /// <returns>A texture for vertical resizing</returns>
        private Texture2D CreateVerticalResizeTexture()
        {
            if (_verticalResizeTexture == null)
            {
                // Transposed counterpart: an 8×64 texture, cached in _verticalResizeTexture, with
                // only column width / 2 = 4 lit. It is used for the left and right strips.
                int width = ResizeEdgeThickness;
                int height = 64;
                
                _verticalResizeTexture = new Texture2D(width, height);
                Color[] pixels = new Color[width * height];
                
                // Fill with a vertical resize pattern
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        // Draw lines that indicate vertical resizing
                        if (x == width / 2)
                        {
                            pixels[y * width + x] = new Color(1f, 1f, 1f, 0.7f);
                        }
                        else
                        {
                            pixels[y * width + x] = Color.clear;
                        }
                    }
                }
                
                _verticalResizeTexture.SetPixels(pixels);
                _verticalResizeTexture.Apply();
            }
            
            return _verticalResizeTexture;
        }
        
        /// <summary>
        /// Ensure the window stays within screen bounds
        /// </summary>
        protected virtual void ClampWindowPosition()
        {
            // Ensure the window stays on screen
            WindowRect.x = Mathf.Clamp(WindowRect.x, -WindowRect.width + 50, Screen.width - 50);
            // x may range from -width + 50 to Screen.width - 50, so at least 50 px of the window
            // stays on screen horizontally. y is held between 0 and Screen.height - 50, so the top
            // edge never rises above the screen. With width 300 on a 1920-wide screen, x stays in
            // [-250, 1870]. The x bounds use the width before it is clamped below.
            WindowRect.y = Mathf.Clamp(WindowRect.y, 0, Screen.height - 50);
            
            // Enforce size constraints
            WindowRect.width = Mathf.Clamp(WindowRect.width, MinSize.x, MaxSize.x);
            // Size is clamped after position. SetWindowRect does no clamping, so a restored rect
            // outside the limits stays as given until a resize runs this method.
            WindowRect.height = Mathf.Clamp(WindowRect.height, MinSize.y, MaxSize.y);
        }
        
        /// <summary>
        /// Get the current window rect (for UIManager tracking)
        /// </summary>
        public Rect GetWindowRect()
        {
            // Rect is a struct, so callers get a copy: changing it does not move the window, and
            // SetWindowRect must be used to do that.
            return WindowRect;
        }
        
        /// <summary>
        /// Set the window rect (used when restoring window positions)
        /// </summary>
        public void SetWindowRect(Rect rect)
        {
            // The rect is stored unchecked, and the next GUILayout.Window call in Draw starts from
            // it.
            WindowRect = rect;
        }

        /// <summary>
        /// Called when window is shown
        /// </summary>
        protected virtual void OnShow()
        {
            // Override in derived classes as needed
        }

        /// <summary>
        /// Called when window is hidden
        /// </summary>
        protected virtual void OnHide()
        {
            // Override in derived classes as needed
        }

        /// <summary>
        /// Called to clean up window resources
        /// </summary>
        public virtual void Dispose()
        {
            // Override in derived classes as needed
        }
        
        /// <summary>
        /// Apply resizing based on the mouse delta and current resize mode
        /// </summary>
        /// <param name="delta">The change in mouse position</param>
        private void ApplyResizing(Vector2 delta)
        {
            // Calculate new width and height
            float newWidth = WindowRect.width;
            // Each call starts from the current rect, so an axis the mode does not touch keeps its
            // present size and position. A Bottom drag, for example, never changes width or x.
            float newHeight = WindowRect.height;
            float newX = WindowRect.x;
            float newY = WindowRect.y;
            
            // Apply width changes
            switch (_currentResizeMode)
            {
                case ResizeMode.Left:
                case ResizeMode.TopLeft:
                case ResizeMode.BottomLeft:
                    // For modes that move the left side, dragging left (negative delta.x) widens
                    // the window. A start width of 300 with delta.x = -50 gives 350, and delta.x =
                    // 150 would give 150, which clamps to 200 with the defaults. x is then set to
                    // the window's x when the resize began plus the start width minus the new
                    // width, so the right edge stays where it was.
                    newWidth = Mathf.Clamp(_resizeStartSize.x - delta.x, MinSize.x, MaxSize.x);
                    newX = _resizeStartWindowPos.x + _resizeStartSize.x - newWidth;
                    break;
                    
                case ResizeMode.Right:
                case ResizeMode.TopRight:
                case ResizeMode.BottomRight:
                    // Right-side modes change only the width and leave x fixed: a start width of
                    // 300 with delta.x = 40 gives 340.
                    newWidth = Mathf.Clamp(_resizeStartSize.x + delta.x, MinSize.x, MaxSize.x);
                    break;
            }
            
            // Apply height changes
            switch (_currentResizeMode)
            {
                case ResizeMode.Top:
                case ResizeMode.TopLeft:
                case ResizeMode.TopRight:
                    // Top-side modes mirror the left ones on the vertical axis. Because y is
                    // top-down, moving the mouse up 30 px gives delta.y = -30, which turns a start
                    // height of 200 into 230. y is set to the window's y when the resize began
                    // plus the start height minus the new height, so the bottom edge stays put.
                    newHeight = Mathf.Clamp(_resizeStartSize.y - delta.y, MinSize.y, MaxSize.y);
                    newY = _resizeStartWindowPos.y + _resizeStartSize.y - newHeight;
                    break;
                    
                case ResizeMode.Bottom:
                case ResizeMode.BottomLeft:
                case ResizeMode.BottomRight:
                    // Bottom-side modes change only the height: delta.y = 50 on a start height of
                    // 200 gives 250, capped at MaxSize.y.
                    newHeight = Mathf.Clamp(_resizeStartSize.y + delta.y, MinSize.y, MaxSize.y);
                    break;
            }
            
            // Set the new window rect
            WindowRect.width = newWidth;
            WindowRect.height = newHeight;
            WindowRect.x = newX;
            WindowRect.y = newY;
        }
        
        /// <summary>
        /// Update the cursor texture based on the current mouse position over the window
        /// </summary>
        private void UpdateResizeCursor()
        {
            // Choose the appropriate cursor based on the mouse position over a resize handle
            Event currentEvent = Event.current;
            // Runs on every GUI event for which the handles are drawn, after the zones are
            // registered. While a resize is active it returns early, so the cursor chosen when the
            // drag began stays even if the mouse leaves the handle.
            if (currentEvent == null) return;
            
            // Ignore cursor updates if we're actively resizing
            if (IsResizing) return;
            
            // Check if mouse is over the window at all
            Rect windowArea = new Rect(-ResizeEdgeThickness, -ResizeEdgeThickness, 
                                     WindowRect.width + ResizeEdgeThickness * 2, 
                                     WindowRect.height + ResizeEdgeThickness * 2);
            
            // The test area is the window grown by 8 px on every side, matching the outward hit
            // areas. Outside it the cursor goes back to the system default, which is requested by
            // passing a null texture.
            if (!windowArea.Contains(currentEvent.mousePosition))
            {
                // Mouse is outside the window, use default cursor
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
                return;
            }
            
            // Check if mouse is over a corner or edge resize handle
            // TopLeft corner
            if (IsMouseOverRect(new Rect(-ResizeEdgeThickness, -ResizeEdgeThickness, 
                              ResizeHandleSize + ResizeEdgeThickness, ResizeHandleSize + ResizeEdgeThickness)))
            {
                // The checks run corners first and return on the first match, so where a 20×20
                // corner region overlaps an edge band the corner cursor wins. The hotspot (16,16)
                // is the centre of the 32×32 cursor texture.
                Cursor.SetCursor(GetResizeCursorTexture(CursorType.ResizeUpLeft),
                               new Vector2(16, 16), CursorMode.Auto);
                return;
            }
            
            // TopRight corner
            if (IsMouseOverRect(new Rect(WindowRect.width - ResizeHandleSize, -ResizeEdgeThickness, 
                              ResizeHandleSize + ResizeEdgeThickness, ResizeHandleSize + ResizeEdgeThickness)))
            {
                // Top-right and bottom-left share the ResizeUpRight cursor, and top-left and
                // bottom-right share ResizeUpLeft, pairing the opposite ends of each diagonal.
                Cursor.SetCursor(GetResizeCursorTexture(CursorType.ResizeUpRight),
                               new Vector2(16, 16), CursorMode.Auto);
                return;
            }
            
            // BottomLeft corner
            if (IsMouseOverRect(new Rect(-ResizeEdgeThickness, WindowRect.height - ResizeHandleSize,
                              ResizeHandleSize + ResizeEdgeThickness, ResizeHandleSize + ResizeEdgeThickness)))
            {
                Cursor.SetCursor(GetResizeCursorTexture(CursorType.ResizeUpRight),
                               new Vector2(16, 16), CursorMode.Auto);
                return;
            }
            
            // BottomRight corner
            if (IsMouseOverRect(new Rect(WindowRect.width - ResizeHandleSize, WindowRect.height - ResizeHandleSize,
                              ResizeHandleSize + ResizeEdgeThickness, ResizeHandleSize + ResizeEdgeThickness)))
            {
                Cursor.SetCursor(GetResizeCursorTexture(CursorType.ResizeUpLeft),
                               new Vector2(16, 16), CursorMode.Auto);
                return;
            }
            
            // Top edge
            if (IsMouseOverRect(new Rect(ResizeHandleSize, -ResizeEdgeThickness,
                              WindowRect.width - ResizeHandleSize * 2, ResizeEdgeThickness * 2)))
            {
                // Edge bands are 16 px deep, 8 px inside and 8 px outside the border. The top
                // band, for example, covers y = -8 to 8 between x = 12 and width - 12.
                Cursor.SetCursor(GetResizeCursorTexture(CursorType.ResizeVertical),
                               new Vector2(16, 16), CursorMode.Auto);
                return;
            }
            
            // Bottom edge
            if (IsMouseOverRect(new Rect(ResizeHandleSize, WindowRect.height - ResizeEdgeThickness,
                              WindowRect.width - ResizeHandleSize * 2, ResizeEdgeThickness * 2)))
            {
                Cursor.SetCursor(GetResizeCursorTexture(CursorType.ResizeVertical),
                               new Vector2(16, 16), CursorMode.Auto);
                return;
            }
            
            // Left edge
            if (IsMouseOverRect(new Rect(-ResizeEdgeThickness, ResizeHandleSize,
                              ResizeEdgeThickness * 2, WindowRect.height - ResizeHandleSize * 2)))
            {
                Cursor.SetCursor(GetResizeCursorTexture(CursorType.ResizeHorizontal),
                               new Vector2(16, 16), CursorMode.Auto);
                return;
            }
            
            // Right edge
            if (IsMouseOverRect(new Rect(WindowRect.width - ResizeEdgeThickness, ResizeHandleSize,
                              ResizeEdgeThickness * 2, WindowRect.height - ResizeHandleSize * 2)))
            {
                // A position inside the grown window area that matches no band falls through to
                // the default cursor below.
                Cursor.SetCursor(GetResizeCursorTexture(CursorType.ResizeHorizontal),
                               new Vector2(16, 16), CursorMode.Auto);
                return;
            }
            
            // Default cursor if none of the above
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        }
        
        /// <summary>
        /// Check if the mouse is over a rectangle taking into account screen coordinates
        /// </summary>
        private bool IsMouseOverRect(Rect rect)
        {
            // Use the mouse position from the Event instead of Input.mousePosition
            // This ensures we're using the same coordinate system as Event.mousePosition
            Event currentEvent = Event.current;
            // Returns false when there is no current event, so every handle test fails. Otherwise
            // the mouse position is in the same group-local space as the rects UpdateResizeCursor
            // passes in.
            if (currentEvent == null) return false;
            
            return rect.Contains(currentEvent.mousePosition);
        }
        
        /// <summary>
        /// Get the appropriate cursor texture for the specified cursor type
        /// </summary>
        private Texture2D GetResizeCursorTexture(CursorType cursorType)
        {
            // Initialize cursor textures if not done yet
            if (_cursorTextures == null)
            {
                // All four cursors are generated together on the first request and kept for the
                // life of the window object.
                _cursorTextures = new Dictionary<CursorType, Texture2D>();
                
                // Pre-generate cursor textures
                _cursorTextures[CursorType.ResizeHorizontal] = CreateCursorTexture(CursorType.ResizeHorizontal);
                _cursorTextures[CursorType.ResizeVertical] = CreateCursorTexture(CursorType.ResizeVertical);
                _cursorTextures[CursorType.ResizeUpLeft] = CreateCursorTexture(CursorType.ResizeUpLeft);
                _cursorTextures[CursorType.ResizeUpRight] = CreateCursorTexture(CursorType.ResizeUpRight);
            }
            
            // Return the requested cursor texture, or null if not found
            if (_cursorTextures.ContainsKey(cursorType))
            {
                return _cursorTextures[cursorType];
            }
            
            // CursorType.Default is never added, so requesting it yields null, the same value used
            // elsewhere in this class to restore the default cursor.
            return null;
        }
        
        /// <summary>
        /// Create a cursor texture for the specified cursor type
        /// </summary>
        private Texture2D CreateCursorTexture(CursorType cursorType)
        {
            // Create a 32x32 texture for custom cursors
            Texture2D cursorTexture = new Texture2D(32, 32, TextureFormat.RGBA32, false);
            
            // Default: Transparent texture
            Color[] pixels = new Color[32 * 32];
            // Each call makes a new 32×32 RGBA32 texture without mipmaps and clears it to
            // transparent. Only GetResizeCursorTexture calls it, once per type. Pixel indexes are
            // row * 32 + column, the row-major order SetPixels reads.
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = Color.clear;
            }
            
            // Create different cursor textures based on type
            switch (cursorType)
            {
                case CursorType.ResizeHorizontal:
                    // Horizontal resize cursor (left-right arrow)
                    for (int x = 14; x < 18; x++)
                    {
                        for (int y = 0; y < 32; y++)
                        {
                            // Here the outer loop variable is the row, so rows 14–17 are filled
                            // across all 32 columns, a 4-pixel band through the middle.
                            pixels[x * 32 + y] = Color.white;
                        }
                    }
                    // Left arrow
                    for (int i = 0; i < 5; i++)
                    {
                        // Each step lights one pixel i rows above row 16 and one i rows below it,
                        // at column i + 5, so the two lines meet at row 16, column 5 and open
                        // toward the centre. The next loop mirrors this at column 26 - i.
                        pixels[(16 - i) * 32 + i + 5] = Color.white;
                        pixels[(16 + i) * 32 + i + 5] = Color.white;
                    }
                    // Right arrow
                    for (int i = 0; i < 5; i++)
                    {
                        pixels[(16 - i) * 32 + 26 - i] = Color.white;
                        pixels[(16 + i) * 32 + 26 - i] = Color.white;
                    }
                    break;
                    
                case CursorType.ResizeVertical:
                    // Vertical resize cursor (up-down arrow)
                    for (int y = 14; y < 18; y++)
                    {
                        for (int x = 0; x < 32; x++)
                        {
                            // Here the inner loop variable is the row, so columns 14–17 are filled
                            // on every row, a 4-pixel band.
                            pixels[x * 32 + y] = Color.white;
                        }
                    }
                    // Up arrow
                    for (int i = 0; i < 5; i++)
                    {
                        // Rows 5–9 get pixels at columns 16 ± i, a V with its point at row 5. The
                        // next loop draws the same shape from row 26 back to row 22.
                        pixels[(i + 5) * 32 + 16 - i] = Color.white;
                        pixels[(i + 5) * 32 + 16 + i] = Color.white;
                    }
                    // Down arrow
                    for (int i = 0; i < 5; i++)
                    {
                        pixels[(26 - i) * 32 + 16 - i] = Color.white;
                        pixels[(26 - i) * 32 + 16 + i] = Color.white;
                    }
                    break;
                    
                case CursorType.ResizeUpLeft:
                    // Diagonal resize cursor (top-left to bottom-right)
                    // Main diagonal
                    for (int i = 0; i < 32; i++)
                    {
                        // Only i = 2 to 29 is drawn, leaving a 2-pixel margin at each end. Each
                        // step lights column i and its neighbours i - 1 and i + 1 on row i, a
                        // diagonal 3 pixels wide, and every index stays within 0..1023.
                        if (i >= 2 && i < 30)
                        {
                            pixels[i * 32 + i] = Color.white;
                            if (i > 0) pixels[i * 32 + i - 1] = Color.white;
                            if (i < 31) pixels[i * 32 + i + 1] = Color.white;
                        }
                    }
                    // Arrow heads
                    // Bottom-right arrow
                    for (int i = 0; i < 5; i++)
                    {
                        pixels[(i + 5) * 32 + (5 + i)] = Color.white;
                        pixels[(5 + i) * 32 + (i + 5)] = Color.white;
                    }
                    // Top-left arrow
                    for (int i = 0; i < 5; i++)
                    {
                        pixels[(26 - i) * 32 + (26 - i)] = Color.white;
                        pixels[(26 - i) * 32 + (27 - i)] = Color.white;
                    }
                    break;
                    
                case CursorType.ResizeUpRight:
                    // Diagonal resize cursor (top-right to bottom-left)
                    // Main diagonal
                    for (int i = 0; i < 32; i++)
                    {
                        if (i >= 2 && i < 30)
                        {
                            // Anti-diagonal counterpart: row i lights column 31 - i and its two
                            // neighbours, again only for i = 2..29, so the indexes stay in range.
                            pixels[i * 32 + (31 - i)] = Color.white;
                            if (i > 0) pixels[i * 32 + (31 - i) + 1] = Color.white;
                            if (i < 31) pixels[i * 32 + (31 - i) - 1] = Color.white;
                        }
                    }
                    // Arrow heads
                    // Bottom-left arrow
                    for (int i = 0; i < 5; i++)
                    {
                        pixels[(i + 5) * 32 + (26 - i)] = Color.white;
                        pixels[(5 + i) * 32 + (27 - i)] = Color.white;
                    }
                    // Top-right arrow
                    for (int i = 0; i < 5; i++)
                    {
                        pixels[(26 - i) * 32 + (i + 5)] = Color.white;
                        pixels[(26 - i) * 32 + (i + 4)] = Color.white;
                    }
                    break;
            }
            
            // A single SetPixels and Apply upload the finished pattern; the caller caches the
            // result.
            cursorTexture.SetPixels(pixels);
            cursorTexture.Apply();
            
            return cursorTexture;
        }
        
        /// <summary>
        /// Create a cursor texture for the corner based on the corner position
        /// </summary>
        private Texture2D CreateCornerTexture(bool isRight, bool isBottom)
        {
            // Cache key based on corner position
            string cacheKey = $"corner_{isRight}_{isBottom}";
            
            // Initialize corner textures if not done yet
            if (_cornerTextures == null)
            {
                // Created lazily, with entries keyed by a string built from the two flags, so at
                // most four textures are ever made. DrawResizeHandleVisuals requests only three of
                // them.
                _cornerTextures = new Dictionary<string, Texture2D>();
            }
            
            // Return cached texture if available
            if (_cornerTextures.ContainsKey(cacheKey))
            {
                return _cornerTextures[cacheKey];
            }
            
            // Create a new corner texture
            Texture2D cornerTexture = new Texture2D(ResizeHandleSize, ResizeHandleSize);
            // The array length is ResizeHandleSize squared, matching the texture size as SetPixels
            // requires.
            Color[] pixels = new Color[ResizeHandleSize * ResizeHandleSize];
            
            // Default: Transparent texture
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = Color.clear;
            }
            
            // Draw the corner
            for (int y = 0; y < ResizeHandleSize; y++)
            {
                for (int x = 0; x < ResizeHandleSize; x++)
                {
                    // Mirror coordinates based on corner position
                    int drawX = isRight ? ResizeHandleSize - 1 - x : x;
                    // The L shape is defined in unmirrored coordinates, as the first two rows and
                    // first two columns, and then flipped: isRight maps column x to 11 - x and
                    // isBottom maps row y to 11 - y. With (true,false), for example, the
                    // unmirrored pixel at x = 0, y = 5 is written at column 11, row 5.
                    int drawY = isBottom ? ResizeHandleSize - 1 - y : y;
                    
                    // Draw an L-shape corner
                    if (y < 2 || x < 2)
                    {
                        // Lit pixels are white at 80% alpha; the rest stay clear from the fill
                        // above.
                        pixels[drawY * ResizeHandleSize + drawX] = new Color(1f, 1f, 1f, 0.8f);
                    }
                }
            }
            
            // Apply the pixels to the texture
            cornerTexture.SetPixels(pixels);
            // Apply uploads the pixels before the texture is cached and returned.
            cornerTexture.Apply();
            
            // Cache the texture
            _cornerTextures[cacheKey] = cornerTexture;
            
            return cornerTexture;
        }
        
        /// <summary>
        /// Cursor type for different resize directions
        /// </summary>
        private enum CursorType
        {
            Default,
            ResizeHorizontal,
            ResizeVertical,
            /// <summary>
            /// ResizeUpLeft serves the top-left and bottom-right zones, and ResizeUpRight serves
            /// the top-right and bottom-left zones.
            /// </summary>
            ResizeUpLeft,
            ResizeUpRight
        }
        
        /// <summary>
        /// Resize direction type
        /// </summary>
        private enum ResizeMode
        {
            /// <summary>
            /// None is the idle value: it is the field's initial value and is restored when the
            /// mouse button is released. In ApplyResizing it matches no case.
            /// </summary>
            None,
            Top,
            Bottom,
            Left,
            Right,
            /// <summary>
            /// Each corner mode takes part in both the width switch and the height switch of
            /// ApplyResizing; each edge mode takes part in only one.
            /// </summary>
            TopLeft,
            TopRight,
            BottomLeft,
            BottomRight
        }
    }
}
