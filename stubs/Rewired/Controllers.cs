// Stand-in for Rewired, not the library.
using System;
using System.Collections.Generic;

namespace Rewired
{
    public enum ControllerType { Keyboard, Mouse, Joystick, Custom }

    public class Controller
    {
        public int id { get; internal set; }
        public string name { get; internal set; }
        public ControllerType type { get; internal set; }
        public bool isConnected { get; internal set; }
        public Guid hardwareTypeGuid { get; internal set; }
        internal Controller(int aId, string aName, ControllerType aType) { id = aId; name = aName; type = aType; isConnected = true; }
    }

    public class Keyboard : Controller { internal Keyboard() : base(0, "Keyboard", ControllerType.Keyboard) { } }

    public class Mouse : Controller { internal Mouse() : base(0, "Mouse", ControllerType.Mouse) { } }

    public class Joystick : Controller
    {
        public bool supportsVibration { get; internal set; }
        public float vibrationLeftMotor { get; private set; }
        public float vibrationRightMotor { get; private set; }
        internal Joystick(int aId, string aName, Guid aGuid, bool aVibration) : base(aId, aName, ControllerType.Joystick) { hardwareTypeGuid = aGuid; supportsVibration = aVibration; }

        /// <summary>
        /// Only stores the clamped levels, and does nothing when vibration is unsupported; no motor
        /// runs, unlike Rewired, which vibrates the device.
        /// </summary>
        public void SetVibration(float leftMotorLevel, float rightMotorLevel)
        {
            if (!supportsVibration) return;
            vibrationLeftMotor = Math.Clamp(leftMotorLevel, 0f, 1f);
            vibrationRightMotor = Math.Clamp(rightMotorLevel, 0f, 1f);
        }

        public void StopVibration() { vibrationLeftMotor = vibrationRightMotor = 0f; }
    }

    public class ControllerStatusChangedEventArgs : EventArgs
    {
        public string name { get; private set; }
        public int controllerId { get; private set; }
        public ControllerStatusChangedEventArgs(Controller c) { name = c.name; controllerId = c.id; }
    }

    public class ActionElementMap
    {
        public string actionName { get; private set; }
        public string elementIdentifierName { get; private set; }
        public ControllerMap controllerMap { get; internal set; }
        public ActionElementMap(string aActionName, string aElementIdentifierName) { actionName = aActionName; elementIdentifierName = aElementIdentifierName; }
    }

    public class ControllerMap
    {
        public string categoryName { get; private set; }
        public Controller controller { get; private set; }
        public bool enabled { get; set; }
        readonly List<ActionElementMap> elementMaps = new List<ActionElementMap>();
        public IList<ActionElementMap> AllMaps { get { return elementMaps; } }
        public ControllerMap(Controller aController, string aCategoryName, bool aEnabled) { controller = aController; categoryName = aCategoryName; enabled = aEnabled; }

        public ActionElementMap Add(string aActionName, string aElementIdentifierName)
        {
            var m = new ActionElementMap(aActionName, aElementIdentifierName) { controllerMap = this };
            elementMaps.Add(m);
            return m;
        }
    }
}
