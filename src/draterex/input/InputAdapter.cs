/*
 * Abstracts raw input reads by key code, gamepad slot, button or axis, and mouse; key and button
 * states come back as doubles.
 */
namespace draterex.input {
	public interface InputAdapter {
		
		#region Methods
		double getKey(int keyCode);
		double getGamepadButton(int index, int button);

		double getGamepadAxis(int index, int axis);
		bool getGamepadConnected(int index);
		
		int getGamepadSlotCount();
		
		double getMouseButton(int button);
		double getMouseX();
		double getMouseY();
		double getMouseWheel();
		#endregion
	}
}
