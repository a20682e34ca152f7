/*
 * Wraps Unity's layout IMGUI controls so that each caption is first passed through
 * CharSetControl.fixArabicSymbols, and only the converted string (convStr) is drawn. Labels,
 * boxes, buttons, toggles and windows hand that string straight to GUILayout or GUI, using the
 * shared mConvText buffer. Text fields and areas go through DoTextField, which builds a fresh
 * csRes, reserves a layout rect sized to the converted text, and then runs DoTextFieldEvents for
 * the current event. Editing works on the caller's unconverted string through a TextEditor state
 * object tied to the control id. On Repaint the focused field is drawn from convStr, with cursor
 * indices mapped through charPlaces.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System;
using System.Reflection;

public class GUIAU {

    /// <summary>
    /// Filled by fixString on every call, so it only holds the latest conversion; callers read
    /// convStr at once and keep no reference to it.
    /// </summary>
    static CharSetControl.csRes mConvText;

    private static void StartKeyboard(CharSetControl.csRes text)
    {
    }

    /// <summary>
    /// Update KeyBoard command events
    /// </summary>
    /// <param name="id"></param>
    /// <param name="text"></param>
    private static void UpdateKeyBoard(int id, ref string text)
    {
    }

    /// <summary>
    /// DoTextFieldEvents uses this on Repaint to choose between the cursor-and-selection drawing
    /// and a plain style draw.
    /// </summary>
    private static bool activeControlKeyBoard(int id)
    {
        return GUIUtility.keyboardControl == id;
    }

    /// <summary>
    /// get postAdd of character, return x value
    ///     which used to locate position of edit cursor
    /// </summary>
    /// <param name="text"></param>
    /// <param name="charPos"></param>
    /// <returns></returns>
    private static float getCharPos(CharSetControl.csRes text, int charPos)
    {
        // Maps an index in the editor's unconverted text to an entry of charPlaces, which
        // DrawTextWithCursor truncates to int and uses as an index into convStr. An empty table
        // gives 0, and an index past the end falls back to the last entry: with five entries,
        // charPos 7 returns charPlaces[4].
        if (text.charPlaces.Length == 0) return 0;

        if (text.charPlaces.Length > charPos)
            return text.charPlaces[charPos];
        else
            return text.charPlaces[text.charPlaces.Length - 1];
    }

    /// <summary>
    /// Draws the focused field from convStr while the TextEditor keeps the source text. It
    /// temporarily swaps the content text, scroll offsets and clip offset, draws, then restores all
    /// of them.
    /// </summary>
    private static void DrawTextWithCursor(TextEditor textEditor, CharSetControl.csRes text)
    {
        // Get cusor start position
        float tempPos = getCharPos(text, textEditor.pos);
        // The cursor (pos) and the other selection end (selectPos) are both mapped, so cursor and
        // highlight are placed in convStr coordinates, not source coordinates.
        int cursorPos = (int)tempPos;
        tempPos = getCharPos(text, textEditor.selectPos);
        int cursorPos1 = (int)tempPos;

        // Temporary Save, content String
        string backupText = textEditor.content.text;

        // Check Composition if enabled replace or combine
        if (Input.compositionString.Length > 0)
        {
            //* that should replace text if Composition started
            int compStart = Mathf.Clamp(Mathf.Min(cursorPos, cursorPos1), 0, text.convStr.Length);
            // The composition string replaces the mapped selection span. Example: convStr
            // "abcdef", cursorPos 4, cursorPos1 2 give compStart 2 and compEnd 4, so the drawn
            // text is "ab" + composition + "ef". Clamping keeps Substring inside convStr when
            // charPlaces points past its end.
            int compEnd = Mathf.Clamp(Mathf.Max(cursorPos, cursorPos1), compStart, text.convStr.Length);
            textEditor.content.text = text.convStr.Substring(0, compStart) + Input.compositionString + text.convStr.Substring(compEnd);
        }
        else
            textEditor.content.text = text.convStr;

        //* draw cursor

        textEditor.graphicalCursorPos = textEditor.style.GetCursorPixelPosition(
            new Rect(0, 0, textEditor.position.width, textEditor.position.height),
            textEditor.content, cursorPos);

        // Places the IME candidate window one line below the cursor, in the field's parent
        // coordinates, by adding the field origin to the cursor's local pixel position.
        Input.compositionCursorPos = textEditor.graphicalCursorPos + new Vector2(textEditor.position.x,
                            textEditor.position.y + textEditor.style.lineHeight);

        // some special case with textEditor.scrollOffset

        Rect position = textEditor.style.padding.Remove(textEditor.position);
        Vector2 contentSize = textEditor.style.CalcSize(textEditor.content);

        // Content narrower than the padded rect never scrolls horizontally.
        if (contentSize.x < position.width)
        {
            textEditor.scrollOffset.x = 0;
        }
        else
        {
            // Scrolls just enough to keep the cursor visible. With a width of 100, a cursor x of
            // 150 and an offset of 0, 151 > 100 sets the offset to 50. A cursor left of the
            // visible area pulls the offset back so the cursor sits at padding.left.
            if (textEditor.graphicalCursorPos.x + 1 > textEditor.scrollOffset.x + position.width)
                textEditor.scrollOffset.x = textEditor.graphicalCursorPos.x - position.width;
            if (textEditor.graphicalCursorPos.x < textEditor.scrollOffset.x + textEditor.style.padding.left)
                textEditor.scrollOffset.x = textEditor.graphicalCursorPos.x - textEditor.style.padding.left;
        }

        if (contentSize.y < position.height)
        {
            textEditor.scrollOffset.y = 0;
        }
        else
        {
            // Same tracking vertically, using lineHeight so the whole cursor line is kept inside
            // the view, not just its top.
            if (textEditor.graphicalCursorPos.y + textEditor.style.lineHeight > textEditor.scrollOffset.y + position.height + textEditor.style.padding.top)
                textEditor.scrollOffset.y = textEditor.graphicalCursorPos.y - position.height - textEditor.style.padding.top + textEditor.style.lineHeight;
            
            if (textEditor.graphicalCursorPos.y < textEditor.scrollOffset.y + textEditor.style.padding.top)
                textEditor.scrollOffset.y = textEditor.graphicalCursorPos.y - textEditor.style.padding.top;
        }

        // If the view is scrolled past the point where the remaining content is shorter than the
        // view, the offset is pulled back so the content's end sits at the bottom. The next line
        // then stops any negative result from scrolling above the top.
        if (textEditor.scrollOffset.y > 0 && contentSize.y - textEditor.scrollOffset.y < position.height)
            textEditor.scrollOffset.y = contentSize.y - position.height - textEditor.style.padding.top - textEditor.style.padding.bottom;

        textEditor.scrollOffset.y = (textEditor.scrollOffset.y >= 0 ? textEditor.scrollOffset.y : 0);

        // contentOffset shifts the drawn text by the scroll amount; it is reset to zero below so
        // other controls sharing this style draw unshifted.
        textEditor.style.contentOffset = -textEditor.scrollOffset;

        // Get and use Interanl_ClipOffset
        System.Type type = typeof(GUIStyle);
        // The non-public clip offset property is found by reflection; if it is absent, both the
        // set and the reset are skipped and only contentOffset moves the text.
        PropertyInfo property = type.GetProperty("Internal_clipOffset", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance);


        if (property != null)
        {
            property.SetValue(textEditor.style, textEditor.scrollOffset, null);
        }

        // During composition the highlight runs from the cursor over the composition's length,
        // marking the spliced-in text instead of the editor's selection.
        if (Input.compositionString.Length > 0)
        {
            // There is an alternative cursor position.

            textEditor.style.DrawWithTextSelection(textEditor.position, textEditor.content, textEditor.controlID,
                            cursorPos, cursorPos + Input.compositionString.Length);
        }
        else
        {
            textEditor.style.DrawWithTextSelection(textEditor.position, textEditor.content,
                            textEditor.controlID, cursorPos, cursorPos1);

        }

        System.Type type1 = typeof(TextEditor);
        // Reads the non-public field m_iAltCursorPos; -1 means there is no second cursor, and
        // nothing extra is drawn when the field is not found.
        FieldInfo field = type1.GetField("m_iAltCursorPos", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance);

        if (field != null)
        {
            object value = field.GetValue(textEditor);
            int num = (int)value;
            if (num != -1)
            {
                // There is an alternative cursor position.

                textEditor.style.DrawCursor(textEditor.position, textEditor.content, textEditor.controlID, num);
            }
        }
        textEditor.style.contentOffset = Vector2.zero;

        if (property != null)
        {
            property.SetValue(textEditor.style, Vector2.zero, null);
        }
        
        // Restoring the unconverted text keeps later events (keys, clicks, ClampPos) working on
        // source-text indices, not on convStr.
        textEditor.content.text = backupText;
    }

    /// <summary>
    /// Handles a single IMGUI event for one field. content is the GUIContent owned by DoTextField,
    /// which reads content.text afterwards as the edited value, so every change must be written
    /// back into it.
    /// </summary>
    private static void DoTextFieldEvents(CharSetControl.csRes text, Rect position, int id, GUIContent content,
           bool multiline, int maxLength, GUIStyle style)
    {
        // to solv limitation to limit text input length
        if (maxLength >= 0 && content.text.Length > maxLength)
        {
            // A negative maxLength turns off truncation; otherwise over-long incoming text is cut
            // before the editor sees it.
            content.text = content.text.Substring(0, maxLength);
        }

        // editor instance for event
        TextEditor textEditor = (TextEditor)GUIUtility.GetStateObject(typeof(TextEditor), id);
        // GetStateObject returns the same TextEditor for this id across events, so the cursor and
        // selection persist while the text is refreshed from the caller each time.
        textEditor.content.text = content.text;
        textEditor.SaveBackup();

        textEditor.position = position;
        textEditor.style = style;
        textEditor.multiline = multiline;
        textEditor.controlID = id;
        // The incoming text may be shorter than on the last event (external change or truncation),
        // so the cursor and selection are pulled back inside it.
        textEditor.ClampPos();

        Event evt = Event.current;
        // Records whether the text changed; the block after the switch acts on it.
        bool flag = false;
        // set mouse position the same to edit box
        Vector2 mouseposition = Event.current.mousePosition;
        Event.current.mousePosition = new Vector2(mouseposition.x, mouseposition.y);

        switch (evt.type)
        {
            case EventType.MouseDown:
                // Clicks outside the rect are left unused for other controls.
                if (position.Contains(evt.mousePosition))
                {
                    //* open keyboard - this is EditField so we have such buffer and we should open it
                    StartKeyboard(text);
                    // hotControl routes the following drag and mouse-up events here;
                    // keyboardControl gives focus, so KeyDown and the focused Repaint branch
                    // apply.
                    GUIUtility.hotControl = id;
                    GUIUtility.keyboardControl = id;
                    //* set and sel text cursor, => will be used to edit 
                    textEditor.MoveCursorToPosition(mouseposition);

                    // Double and triple clicks select a word or paragraph only when the skin
                    // enables it, and later drags then snap to those units.
                    if (Event.current.clickCount == 2 && GUI.skin.settings.doubleClickSelectsWord)
                    {
                        textEditor.SelectCurrentWord();
                        textEditor.DblClickSnap(TextEditor.DblClickSnapping.WORDS);
                        textEditor.MouseDragSelectsWholeWords(true);
                    }
                    if (Event.current.clickCount == 3 && GUI.skin.settings.tripleClickSelectsLine)
                    {
                        textEditor.SelectCurrentParagraph();
                        textEditor.MouseDragSelectsWholeWords(true);
                        textEditor.DblClickSnap(TextEditor.DblClickSnapping.PARAGRAPHS);
                    }
                    evt.Use();
                }
                break;
            case EventType.MouseUp:
                // Only the field that captured the mouse on MouseDown releases hotControl.
                if (GUIUtility.hotControl == id)
                {
                    textEditor.MouseDragSelectsWholeWords(false);
                    GUIUtility.hotControl = 0;
                    evt.Use();
                }
                break;
            case EventType.MouseDrag:
                // With shift held the cursor is moved by MoveCursorToPosition; otherwise
                // SelectToPosition extends the selection from where the click placed the cursor.
                if (GUIUtility.hotControl == id)
                {
                    // drag the mouse
                    if (evt.shift)
                    {
                        textEditor.MoveCursorToPosition(mouseposition);
                    }
                    else
                    {
                        // position selected and highlighted by shift
                        textEditor.SelectToPosition(mouseposition);
                    }
                    evt.Use();
                }
                break;
            case EventType.KeyDown:
                // in undity5 to accept keyboard events to have focus (keyboardControl)
                if (GUIUtility.keyboardControl != id)
                {
                    // An unfocused field returns here, skipping the post-switch code, and leaves
                    // the key for the focused control.
                    return;
                }
                // if event handle wt, we use this event and push new updated textEditor in to 'content.text'
                if (textEditor.HandleKeyEvent(evt))
                {
                    evt.Use();
                    flag = true;
                    content.text = textEditor.content.text;
                }
                //* not wt we are in one of three cases 
                else
                {

					// tab is not handled by the field
                    if (evt.keyCode == KeyCode.Tab || evt.character == '\t')
                    {
                        // Tab is returned unused so other code can take it.
                        return;
                    }
					// casual case all that's enter suitcased alphanumirc and symbols
                    char c = evt.character;
                    // Enter in a single-line field without alt is returned unused; with alt, or in
                    // a text area, it falls through to be inserted.
                    if (c == '\n' && !multiline && !evt.alt)
                    {
                        return;
                    }

                    Font font = style.font;
                    // A style without a font falls back to the skin font for the glyph check.
                    if (!font)
                    {
                        // no font instance defined in style by default after some tests use GUI default font
                        font = GUI.skin.font;
                    }

					// insert the typed character
                    if (font.HasCharacter(c) || c == '\n')
                    {
                        // Only characters the font can render, plus newline, are inserted. Other
                        // non-zero characters are neither inserted nor used.
                        textEditor.Insert(c);
                        flag = true;
                    }
					// special keys (shift, alt, speical key which we should drop)
                    else if (c == '\0')
                    {
                        // A '\0' key event clears the selection while composition is active; the
                        // event is used either way.
                        if (Input.compositionString.Length > 0)
                        {
                            textEditor.ReplaceSelection(string.Empty);
                            flag = true;
                        }
                        evt.Use();
                    }
                }
                break;
            case EventType.Repaint:
                // repaint view
                if (activeControlKeyBoard(id))
                {
                    // The focused field draws convStr with cursor and selection; any other field
                    // draws convStr plainly through the style.
                    DrawTextWithCursor(textEditor, text);
                }
                else // else but not this item 
                {
                    style.Draw(position, new GUIContent(text.convStr), id, false);
                }
                break;
        } // switch end



        // Restore the mouse position after the event
        Event.current.mousePosition = mouseposition;

        // need this in each event handler function as GUI window docked to the left
       if (GUIUtility.keyboardControl == id)
        {
            // While this field has focus, the non-public static GUIUtility property textFieldInput
            // is set to true on each event through reflection.
            System.Type type = typeof(GUIUtility);
            PropertyInfo property = type.GetProperty("textFieldInput", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance);
            property.SetValue(null, true, null);
        }

        // Sets GUI.changed for the caller and truncates again, because an insertion can exceed the
        // limit: with maxLength 5, "abcde" plus 'f' becomes "abcdef" and is cut back to "abcde".
        if (flag)
        {
            GUI.changed = true;
            content.text = textEditor.content.text;
            // limit contents length
            if (maxLength >= 0 && content.text.Length > maxLength)
            {
                content.text = content.text.Substring(0, maxLength);
            }
            evt.Use();
            return;
        }
    }

    /// <summary>
    /// Converts the text for display, reserves the layout rect, runs the event handling and returns
    /// the edited unconverted string.
    /// </summary>
    private static string DoTextField(string text, int maxLength, bool multiline, GUIStyle style, GUILayoutOption[] options)
    {
        CharSetControl.csRes tbText = new CharSetControl.csRes();

        // fix arbic symbols and returns the objects also with vaild/inValid char to position them
        CharSetControl.fixArabicSymbols(text, ref tbText, true);

        // GetControlID numbers controls in call order within OnGUI, so a field must be called in
        // the same order on every pass to keep its TextEditor state and focus.
        int controlID = GUIUtility.GetControlID(FocusType.Keyboard);

        System.Type type = typeof(GUIContent);
        // Looks up the non-public static GUIContent.Temp(string) and invokes it with a null
        // target.
        System.Reflection.MethodInfo methodInfo = type.GetMethod("Temp", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance, null, CallingConventions.Any, new Type[] {typeof(string)}, null);

		GUIContent guiContent = (GUIContent)methodInfo.Invoke(null,new object[] {text});

        if (GUIUtility.keyboardControl != controlID) // and not keyboardControll because it not focused
        {
            guiContent = (GUIContent)methodInfo.Invoke(null,new object[] {text});
        }
        else
        {
            guiContent = (GUIContent)methodInfo.Invoke(null, new object[] { text + Input.compositionString }); 
        }
        // The rect is measured from convStr, so the field's size follows the displayed text, not
        // the source text.
        Rect r = GUILayoutUtility.GetRect(new GUIContent(tbText.convStr), style, options);

        if (GUIUtility.keyboardControl==controlID)
        {
            guiContent = (GUIContent)methodInfo.Invoke(null,new object[] {text});
        }

        // tbText is used only for drawing; guiContent carries the editable text, and the handler
        // writes the result into guiContent.text.
        DoTextFieldEvents(tbText, r,
               controlID, guiContent, multiline, maxLength, style);

        string ret = guiContent.text;
        UpdateKeyBoard(controlID, ref ret);
        return ret;
    }

    // #Wrapper_1 : #TextField#
    public static string TextField(string text, params GUILayoutOption[] options)
    {
        // A maxLength of -1 turns off both truncations, since they need maxLength >= 0; multiline
        // false makes Enter non-inserting.
        return DoTextField(text, -1, false, GUI.skin.textField, options);
    }

    // #Wrapper_2 : #TextField#
    public static string TextField(string text, int maxLength, params GUILayoutOption[] options)
    {
        return DoTextField(text, maxLength, false, GUI.skin.textField, options);
    }

    // #Wrapper_3 : #TextField#
    public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options)
    {
        return DoTextField(text, -1, false, style, options);
    }

    // #Wrapper_4 : #TextField#
    public static string TextField(string text, int maxLength, GUIStyle style, params GUILayoutOption[] options)
    {
        return DoTextField(text, maxLength, false, style, options);
    }

    // #Wrapper_5 : #TextArea#
    public static string TextArea(string text, params GUILayoutOption[] options)
    {
        // multiline true lets Enter insert newlines, and the default style is the skin's textArea.
        return DoTextField(text, -1, true, GUI.skin.textArea, options);
    }

    // #Wrapper_6 : #TextArea#
    public static string TextArea(string text, int maxLength, params GUILayoutOption[] options)
    {
        return DoTextField(text, maxLength, true, GUI.skin.textArea, options);
    }

    // #Wrapper_7 : #TextArea#
    public static string TextArea(string text, GUIStyle style, params GUILayoutOption[] options)
    {
        return DoTextField(text, -1, true, style, options);
    }

    // #Wrapper_8 : #TextArea#
    public static string TextArea(string text, int maxLength, GUIStyle style, params GUILayoutOption[] options)
    {
        return DoTextField(text, maxLength, true, style, options);
    }
    // fix arbic symbols and return new string separately onlys
    static private string fixString (string text)
    {
        // Converts into the shared mConvText and returns only its convStr.
        CharSetControl.fixArabicSymbols(text, ref mConvText);
       
        return mConvText.convStr;
    }

    // #Label
    public static void Label(string text)
    {
        // Each control converts again on every call, so callers keep passing the original text
        // each frame.
        GUILayout.Label(fixString(text));
    }

    // #Label
    public static void Label(string text, params GUILayoutOption[] options)
    {
        GUILayout.Label(fixString(text), options);
    }
        
    // #Label
    public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
    {
        GUILayout.Label(fixString(text), style, options);
    }

    // #Box
    public static void Box(string text, params GUILayoutOption[] options)
    {
        GUILayout.Box(fixString(text), options);
    }

    // #Box
    public static void Box(string text, GUIStyle style, params GUILayoutOption[] options)
    {
        GUILayout.Box(fixString(text), style, options);
    }

    // #Button
    public static bool Button(string text, params GUILayoutOption[] options)
    {
        return GUILayout.Button(fixString(text), options);
    }

    //#Button
    public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
    {
        return GUILayout.Button(fixString(text), style, options);
    }

    //#RepeatButton
    public static bool RepeatButton(string text, params GUILayoutOption[] options)
    {
        return GUILayout.RepeatButton(fixString(text), options);
    }

    public static bool RepeatButton(string text, GUIStyle style, params GUILayoutOption[] options)
    {
        return GUILayout.RepeatButton(fixString(text), style, options);
    }

    // #Window#
    public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
    {
        return GUILayout.Window(id, screenRect, func, fixString(text), options);
    }

    // #Window#
    public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, GUIStyle style, params GUILayoutOption[] options)
    {
        return GUILayout.Window(id, screenRect, func, fixString(text), style, options);
    }

    // #Toggle#
    public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
    {
        // Without a style argument, GUI.skin.toggle is passed explicitly.
        return GUILayout.Toggle(value, fixString(text), GUI.skin.toggle, options);
    }

    // #Toggle#
    public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options)
    {
        return GUILayout.Toggle(value, fixString(text), style, options);
    }

    // #Label(GUI)#
    public static void GLabel (Rect rect,string text, GUIStyle style)
    {
        // Uses GUI.Label with an explicit rect instead of automatic layout.
        GUI.Label (rect,fixString (text), style);
    }
}
