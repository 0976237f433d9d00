using AwesomeEngine.Core.Managers;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Debug GUI - simple widget that displays debug messages over the top of a screen at a set point in time.
/// </summary>
public class DebugGui : Manager<DebugGui> {
    #region public
    public GUIStyle style;
    /// <summary>
    /// The viewport position is the absolute top-left of the debug rectangle, and is specified in terms of
    /// fraction of the amount of screen space the debug gui has.
    /// </summary>
    public Vector2 viewportPosition = new Vector2(0.02f, 0.02f);
    public Vector2 viewportSize = new Vector2(1, 1);
    /// <summary>
    /// The line spacing indicates how many screen-heights to space each new added line.
    /// </summary>
    public float lineSpacing = 0.05f;
    #endregion
    #region private
    private List<DebugGuiMessage> messages = new List<DebugGuiMessage>();
    /// <summary>
    /// Set after each frame; when raised, the old messages are cleared as soon as the next message is added.
    /// </summary>
    private bool dumpMessages = false;
    #endregion
    #region static

    /// <summary>
    /// Add a new message to the queue.
    /// </summary>
    /// <param name="message"></param>
    public static void ShowMessage(DebugGuiMessage message) {
        // Clearing is lazy. The first message added after a LateUpdate wipes the previous batch,
        // so a message is only shown until new ones arrive.
        if (Instance.dumpMessages) {
            Instance.messages.Clear();
            Instance.dumpMessages = false;
        }
        Instance.messages.Add(message);
    }

    /// <summary>
    /// Flag the messages to dump on the next update.
    /// </summary>
    private void LateUpdate() {
        // Raised every frame, so messages persist only until something new is shown.
        dumpMessages = true;
    }

    public static void ShowMessage(string msg) {
        ShowMessage(new DebugGuiMessage() {
            text = msg,
            color = Color.white,
        });
    }

    public static void ShowMessage(string msg, Color color) {
        ShowMessage(new DebugGuiMessage() { 
            text = msg, 
            color = color,
        });
    }
    #endregion

    #region Monobehaviour Implementation
    void OnGUI() {
        // This only logs a warning; all messages are still drawn.
        if (messages.Count > 20) {
            Debug.LogWarning("Displaying too many DebugGuiMessages!");
        }
        var screenSize = new Vector2(Screen.width, Screen.height);
        var rect = new Rect(
            screenSize.x * viewportPosition.x, 
            screenSize.y * viewportPosition.y,
            viewportSize.x * screenSize.x, 
            viewportSize.y * screenSize.y);

        foreach (var message in messages) {
            style.normal.textColor = message.color;
            GUI.Label(rect, message.text, style);
            // Advances by one line spacing per text line. For example, "a\nb" on a 1000-pixel-high
            // screen with spacing 0.05 moves the next label down 100 pixels.
            int lineCount = message.text.Split('\n').Length;
            rect.y += lineSpacing * screenSize.y * lineCount;
        }
    }
    #endregion
}
