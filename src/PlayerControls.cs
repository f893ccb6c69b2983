// The game's input actions in the form Unity's input tool generates from the actions asset; the asset is built in
// code here. Default bindings: keyboard and mouse, and gamepad.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Builds an InputActionAsset in code with two maps, Main and UI, and exposes their actions through
/// the MainActions and UIActions wrapper structs.
/// </summary>
public class PlayerControls : IEnumerable<InputAction>, IDisposable
{
    /// <summary>
    /// Binding group names; every binding added below is tagged with one of these two.
    /// </summary>
    private const string KeyboardMouse = "Keyboard&Mouse";
    private const string GamepadGroup = "Gamepad";

    /// <summary>
    /// Each action field is assigned once in the constructor, and the wrapper structs read these
    /// fields.
    /// </summary>
    private readonly InputActionMap m_Main;
    private readonly InputAction m_Main_Move;
    private readonly InputAction m_Main_Look;
    private readonly InputAction m_Main_Jump;
    private readonly InputAction m_Main_PickUp;
    private readonly InputAction m_Main_ObjectSwap;
    private readonly InputAction m_Main_PlayerSwap;
    private readonly InputAction m_Main_ReloadLevel;

    private readonly InputActionMap m_UI;
    private readonly InputAction m_UI_Navigate;
    private readonly InputAction m_UI_Submit;
    private readonly InputAction m_UI_Cancel;

    public PlayerControls()
    {
        // Each PlayerControls creates its own asset, which Dispose destroys.
        asset = ScriptableObject.CreateInstance<InputActionAsset>();
        asset.name = "PlayerControls";

        m_Main = asset.AddActionMap("Main");
        m_Main_Move = m_Main.AddAction("Move", InputActionType.Value);
        // The 2DVector composite maps W, S, A and D to up, down, left and right; Program presses
        // "<Keyboard>/w" to walk forward.
        m_Main_Move.AddCompositeBinding("2DVector")
            .With("up", "<Keyboard>/w", KeyboardMouse)
            .With("down", "<Keyboard>/s", KeyboardMouse)
            .With("left", "<Keyboard>/a", KeyboardMouse)
            .With("right", "<Keyboard>/d", KeyboardMouse);
        // The gamepad stick is a second binding on the same Move action.
        m_Main_Move.AddBinding("<Gamepad>/leftStick", groups: GamepadGroup);
        // Each helper call adds one keyboard-or-mouse binding and one gamepad binding.
        m_Main_Look = AddAction(m_Main, "Look", InputActionType.Value, "<Mouse>/delta", "<Gamepad>/rightStick");
        // The gamepad's south button is bound to both Jump here and Submit in the UI map.
        m_Main_Jump = AddAction(m_Main, "Jump", InputActionType.Button, "<Keyboard>/space", "<Gamepad>/buttonSouth");
        m_Main_PickUp = AddAction(m_Main, "PickUp", InputActionType.Button, "<Keyboard>/e", "<Gamepad>/buttonWest");
        m_Main_ObjectSwap = AddAction(m_Main, "ObjectSwap", InputActionType.Button, "<Mouse>/rightButton", "<Gamepad>/rightTrigger");
        m_Main_PlayerSwap = AddAction(m_Main, "PlayerSwap", InputActionType.Button, "<Mouse>/leftButton", "<Gamepad>/leftTrigger");
        m_Main_ReloadLevel = AddAction(m_Main, "ReloadLevel", InputActionType.Button, "<Keyboard>/r", "<Gamepad>/selectButton");

        m_UI = asset.AddActionMap("UI");
        m_UI_Navigate = m_UI.AddAction("Navigate", InputActionType.Value);
        m_UI_Navigate.AddCompositeBinding("2DVector")
            .With("up", "<Keyboard>/upArrow", KeyboardMouse)
            .With("down", "<Keyboard>/downArrow", KeyboardMouse)
            .With("left", "<Keyboard>/leftArrow", KeyboardMouse)
            .With("right", "<Keyboard>/rightArrow", KeyboardMouse);
        // The UI Navigate action takes both the left stick and the d-pad on a gamepad.
        m_UI_Navigate.AddBinding("<Gamepad>/leftStick", groups: GamepadGroup);
        m_UI_Navigate.AddBinding("<Gamepad>/dpad", groups: GamepadGroup);
        m_UI_Submit = AddAction(m_UI, "Submit", InputActionType.Button, "<Keyboard>/enter", "<Gamepad>/buttonSouth");
        m_UI_Cancel = AddAction(m_UI, "Cancel", InputActionType.Button, "<Keyboard>/escape", "<Gamepad>/buttonEast");
    }

    /// <summary>
    /// Set once in the constructor and never replaced.
    /// </summary>
    public InputActionAsset asset { get; }

    /// <summary>
    /// Returns a new wrapper on every access; it holds only a reference back to this object.
    /// </summary>
    public MainActions Main => new MainActions(this);

    public UIActions UI => new UIActions(this);

    /// <summary>
    /// Enables every map in the asset, so Main and UI are both on.
    /// </summary>
    public void Enable() => asset.Enable();

    public void Disable() => asset.Disable();

    /// <summary>
    /// Object.Destroy is deferred until the end of the current frame.
    /// </summary>
    public void Dispose() => UnityEngine.Object.Destroy(asset);

    /// <summary>
    /// Enumerates the actions of every map in the asset.
    /// </summary>
    public IEnumerator<InputAction> GetEnumerator() => asset.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    private static InputAction AddAction(InputActionMap map, string name, InputActionType type, string keyboardMouse, string gamepad)
    {
        InputAction action = map.AddAction(name, type);
        action.AddBinding(keyboardMouse, groups: KeyboardMouse);
        action.AddBinding(gamepad, groups: GamepadGroup);
        return action;
    }

    public struct MainActions
    {
        private readonly PlayerControls m_Wrapper;

        public MainActions(PlayerControls wrapper)
        {
            m_Wrapper = wrapper;
        }

        public InputAction Move => m_Wrapper.m_Main_Move;
        public InputAction Look => m_Wrapper.m_Main_Look;
        public InputAction Jump => m_Wrapper.m_Main_Jump;
        public InputAction PickUp => m_Wrapper.m_Main_PickUp;
        public InputAction ObjectSwap => m_Wrapper.m_Main_ObjectSwap;
        public InputAction PlayerSwap => m_Wrapper.m_Main_PlayerSwap;
        public InputAction ReloadLevel => m_Wrapper.m_Main_ReloadLevel;
        /// <summary>
        /// Reports the map's own enabled state, which Enable and Disable here change.
        /// </summary>
        public bool enabled => Get().enabled;

        public InputActionMap Get() => m_Wrapper.m_Main;

        public void Enable() => Get().Enable();

        public void Disable() => Get().Disable();
    }

    public struct UIActions
    {
        private readonly PlayerControls m_Wrapper;

        public UIActions(PlayerControls wrapper)
        {
            m_Wrapper = wrapper;
        }

        public InputAction Navigate => m_Wrapper.m_UI_Navigate;
        public InputAction Submit => m_Wrapper.m_UI_Submit;
        public InputAction Cancel => m_Wrapper.m_UI_Cancel;
        public bool enabled => Get().enabled;

        public InputActionMap Get() => m_Wrapper.m_UI;

        public void Enable() => Get().Enable();

        public void Disable() => Get().Disable();
    }
}
