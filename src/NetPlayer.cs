/*
 * Wraps one player's input so callers query buttons, axes and mouse position the same way in local
 * and networked play. While the static UseNet flag is set, queries go to the draterex input layer
 * using this player's index; otherwise they are forwarded to the assigned Rewired player.
 * Assigning source also derives hasMouse, joystick and deviceGUID from that player's controllers.
 * For networked play, OnFlowStart must run before OnFlowFrame, which counts the per-frame hold
 * times that GetButtonTimePressed and GetAxisTimeActive report. The static Players and Sources
 * lists are shared by all instances.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Rewired;

[System.Serializable]
public class NetPlayer
{
    private Rewired.Player __source;
    /// <summary>
    /// Networked mouse coordinates are stored scaled up, and dividing by this restores them, so a
    /// stored 1234 reads back as 12.34.
    /// </summary>
    public const float MousePrecision = 100.0f;

    /// <summary>
    /// Assigned to deviceGUID when the player has no mouse and no joystick.
    /// </summary>
    public const string UnknownDeviceGUID = "00000000-0000-0000-0000-000000000000";

    public int index;
    /// <summary>
    /// Set by the constructor; vibration calls do nothing while it is false.
    /// </summary>
    public bool isConnected = false;
    public bool hasMouse = false;
    public bool isWiiUGamePad = false;
    public bool inverted = false;
    public Rewired.Joystick joystick;
    public string deviceGUID;

    public string currentMapState = "Menu";

    /// <summary>
    /// Static switch read by every input query: true routes to the draterex input layer by index,
    /// false to the Rewired source.
    /// </summary>
    public static bool UseNet = false;

    // neither, either, or both may be null depending on whether
    // or not it is a local or networked player
    public int[] ButtonTimePressed;
    /// <summary>
    /// Both arrays are sized by OnFlowStart from the draterex button and axis counts. Each entry
    /// holds the number of consecutive frames that input has been active, and it resets to zero on
    /// release.
    /// </summary>
    public int[] AxisTimeActive;

    public static List<Rewired.Player> Sources;
    public static List<NetPlayer> Players;

    /// <summary>
    /// Assigns through the source property so the device fields are derived, then marks the player
    /// connected.
    /// </summary>
    public NetPlayer(int index, Rewired.Player source)
    {
        this.index = index;
        this.source = source;
        isConnected = true;
    }

    public Vector3 mousePosition
    {
        get {
            Vector3 v;

            // Networked play rebuilds the position from the synced Mouse X/Y values; local play
            // converts the live screen cursor to world space.
            if (UseNet) {
                v = new Vector3((float)draterex.input.Position.current(index, "Mouse X") / MousePrecision, (float)draterex.input.Position.current(index, "Mouse Y") / MousePrecision, 0);

                draterex.Player p = (draterex.Player)draterex.Player.list[index];

            } else {
                v = GetMousePositionRaw();
            }

            // Both branches reach this line, so callers always get a point on the 2D plane.
            v.z = 0;

            return v;
        }

    }

    public Vector3 GetMousePositionRaw()
    {
        // Uses the main camera from GameInfoManager, so the result is a world-space point rather
        // than pixels.
        return Singleton<GameInfoManager>.Instance.MainCamera.ScreenToWorldPoint(Input.mousePosition);
    }

    public void VibrateJoystick(float leftMotorSpeed, float rightMotorSpeed)
    {
        if (joystick != null && joystick.supportsVibration && isConnected) {
            // Exceptions from SetVibration are swallowed, so a device that fails during the call
            // simply doesn't vibrate.
            try {
                joystick.SetVibration(leftMotorSpeed, rightMotorSpeed);
            } catch (Exception err) {}
        }
    }

    public void StopVibration()
    {
        if (joystick != null && joystick.supportsVibration && isConnected) {
            joystick.StopVibration();
        }
    }

    /// <summary>
    /// When no player has been assigned, the getter falls back to the shared Sources entry at index
    /// 4.
    /// </summary>
    public Rewired.Player source {
        get {
            if (__source != null)
                return __source;
            return NetPlayer.Sources[4];
        }

        set {
            // A player with a mouse is tagged "KeyMouse" and gets no joystick. Otherwise the first
            // joystick, if any, supplies the hardware type GUID, else UnknownDeviceGUID is used. A
            // null value clears all three fields.
            Rewired.Player old = value;
            __source = old;
            if (old != null) {
                hasMouse = old.controllers.hasMouse;
                if (hasMouse) {
                    deviceGUID = "KeyMouse";
                    joystick = null;
                } else {
                    IList<Rewired.Joystick> joysticks = old.controllers.Joysticks;
                    joystick = joysticks.Count > 0 ? old.controllers.Joysticks[0] : null;

                    if (joystick != null) {
                        deviceGUID = joystick.hardwareTypeGuid.ToString();
                    } else {
                        deviceGUID = UnknownDeviceGUID;
                    }
                }
            } else {
                hasMouse = false;
                joystick = null;
                deviceGUID = null;
            }
        }
    }

    public bool GetAnyButtonUp()
    {
        // Networked mode scans every known button id and stops at the first one this player
        // released; it returns false when the id list is empty.
        if (UseNet) {
            int len = draterex.input.Button.ids.length;
            for (int i = 0; i < len; i++) {
                if (draterex.input.Button.released(index, (string)draterex.input.Button.ids[i])) {
                    return true;
                }
            }

            return false;
        } else {
            return this.source.GetAnyButtonUp();
        }
    }

    public bool GetAnyButtonDown()
    {
        // Same scan as GetAnyButtonUp, but for buttons pressed this frame.
        if (UseNet) {
            int len = draterex.input.Button.ids.length;
            for (int i = 0; i < len; i++) {
                if (draterex.input.Button.pressed(index, (string)draterex.input.Button.ids[i])) {
                    return true;
                }
            }

            return false;
        } else {
            return this.source.GetAnyButtonDown();
        }
    }

    public bool GetButton(string name)
    {
        if (UseNet) {
            return draterex.input.Button.check(index, name);
        } else {
            return this.source.GetButton(name);
        }
    }

    public bool GetButtonDown(string name)
    {
        if (UseNet) {
            return draterex.input.Button.pressed(index, name);
        } else {
            return this.source.GetButtonDown(name);
        }
    }

    public bool GetButtonUp(string name)
    {
        if (UseNet) {
            return draterex.input.Button.released(index, name);
        } else {
            return this.source.GetButtonUp(name);
        }
    }

    public float GetAxis(string name)
    {
        if (UseNet) {
            return (float)draterex.input.Axis.current(index, name);
        } else {
            return this.source.GetAxis(name);
        }
    }

    public float GetButtonTimePressed(string name)
    {
        // Unknown names yield 0. A known name maps to an array slot whose frame count is divided
        // by 60, so 90 held frames report 1.5. OnFlowStart must already have allocated the array.
        if (UseNet) {
            if (draterex.input.Button.map.exists(name)) {
                return ButtonTimePressed[draterex.input.Button.map[name]] / 60.0f;
            } else {
                return 0;
            }
        } else {
            return this.source.GetButtonTimePressed(name);
        }
    }

    public float GetAxisTimeActive(string name)
    {
        // Same lookup as GetButtonTimePressed, over the axis table.
        if (UseNet) {
            if (draterex.input.Axis.map.exists(name)) {
                return AxisTimeActive[draterex.input.Axis.map[name]] / 60.0f;
            } else {
                return 0;
            }
        } else {
            return this.source.GetAxisTimeActive(name);
        }
    }

    public void SetMapsEnabled(bool state, string category)
    {
        // Reads the property, so with no assigned player this targets the fallback Sources entry.
        if (source != null) {
            this.source.controllers.maps.SetMapsEnabled(state, category);
        }
    }

    /// <summary>
    /// Repeats the device detection of the source setter but keeps the existing hasMouse value.
    /// </summary>
    public void RegenerateDeviceGUID() {
        if (hasMouse) {
            deviceGUID = "KeyMouse";
            joystick = null;
        } else {
            IList<Rewired.Joystick> joysticks = source.controllers.Joysticks;
            joystick = joysticks.Count > 0 ? source.controllers.Joysticks[0] : null;

            if (joystick != null) {
                deviceGUID = joystick.hardwareTypeGuid.ToString();
            } else {
                deviceGUID = UnknownDeviceGUID;
            }
        }
    }

    public void OnFlowStart()
    {
        // Resets both counters; it must run before OnFlowFrame or the time queries, which index
        // these arrays.
        ButtonTimePressed = new int[draterex.input.Button.count];
        AxisTimeActive = new int[draterex.input.Axis.count];
    }

    public void OnFlowFrame()
    {
        int i, len;
        len = draterex.input.Button.count;
        // A button held for three frames reads 3; any frame it is up resets it to 0.
        for (i = 0; i < len; i++) {
            if (draterex.input.Button.check(index, (string)draterex.input.Button.ids[i])) {
                ButtonTimePressed[i]++;
            } else {
                ButtonTimePressed[i] = 0;
            }
        }

        len = draterex.input.Axis.count;
        for (i = 0; i < len; i++) {
            // An axis counts as active on any nonzero value, however small.
            if (draterex.input.Axis.current(index, (string)draterex.input.Axis.ids[i]) != 0) {
                AxisTimeActive[i]++;
            } else {
                AxisTimeActive[i] = 0;
            }
        }
    }

    public static NetPlayer GetPlayer(int id)
    {
        // Indexes the list position directly, unlike FindWithIndex, which matches the index field.
        return NetPlayer.Players[id];
    }

    public static NetPlayer FindWithIndex(int index)
    {
        // Linear search that returns the first match, or null when no player has that index.
        foreach (NetPlayer player in NetPlayer.Players) {
            if (player.index == index) {
                return player;
            }
        }
        return null;
    }

    public static int GetConnectionQuality(int playerId)
    {
        // Empty and local slots report 0. Remote slots are graded from 1 (best) to 3 using half
        // the round-trip time.
        if (draterex.Slot.isEmpty(playerId) || draterex.Slot.isLocal(playerId))
            return 0;
        int rtt = draterex.Slot.getRTT(playerId) >> 1;
        // A half-RTT above the configured delay plus 8 ms, or not positive, is rated worst. For
        // example, an RTT of 150 gives 75; with delayMs 100 that is within the limit and at most
        // 80, so the result is 1.
        if (rtt > draterex.Status.delayMs + 8 || rtt <= 0)
            return 3;
        if (rtt <= 80)
            return 1;
        if (rtt <= 120)
            return 2;
        return 3;
    }
}
