// Stand-in for EasyTouch's joystick report: the stick's axis (-1..1) and its value, the axis times
// the joystick's speed. The joystick sends it to the game by SendMessage.
using UnityEngine;

public class MovingJoystick
{
	public Vector2 joystickAxis;
	public Vector2 joystickValue;

	public MovingJoystick(Vector2 axis, Vector2 speed)
	{
		joystickAxis = axis;
		joystickValue = new Vector2(axis.x * speed.x, axis.y * speed.y);
	}
}
