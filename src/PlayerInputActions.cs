/*
 * Holds the Player map's four actions, each bound to one or two control paths, and enables or
 * disables all four together.
 */
using System;
using UnityEngine.InputSystem;

/// <summary>
/// The input actions asset's Player map, as Unity generates it into a class.
/// </summary>
public class PlayerInputActions
{
    public PlayerActions Player = new PlayerActions();

    public class PlayerActions
    {
        public InputAction Move = new InputAction("<Gamepad>/leftStick");
        public InputAction Look = new InputAction("<Mouse>/position", "<Gamepad>/rightStick");
        public InputAction Fire = new InputAction("<Mouse>/leftButton", "<Gamepad>/rightTrigger");
        public InputAction GetMenu = new InputAction("<Keyboard>/escape", "<Gamepad>/start");

        /// <summary>
        /// All builds a new array on each call, so Enable and Disable act on whatever actions the
        /// fields hold then.
        /// </summary>
        internal InputAction[] All => new[] { Move, Look, Fire, GetMenu };
    }

    public void Enable()
    {
        Array.ForEach(Player.All, action => action.Enable());
    }

    public void Disable()
    {
        Array.ForEach(Player.All, action => action.Disable());
    }
}
