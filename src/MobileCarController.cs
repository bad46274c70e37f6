/*
 * Turns tilt and touches into the driving input the base controller asks for. Steering comes from
 * the accelerometer. Throttle, brake and handbrake read 1 while any touch that has not ended is
 * over their button. Gear shifts happen only on the frame a touch begins over a gear button.
 * Pressed buttons get their down alpha inside the touch loop, then every button not pressed this
 * call is reset to its released alpha, so the button looks are rebuilt on each call.
 */
using UnityEngine;

public class MobileCarController : CarController {
	
	public TouchButton throttleButton;
	public TouchButton brakeButton;
	public TouchButton handbrakeButton;
	public TouchButton gearUpButton;
	public TouchButton gearDownButton;
	
	[System.Serializable]
	public class TouchButton {
		
		public GUITexture texture;
		public float alphaButtonDown = 0.2f; // the alpha value of the buttons when they are down
		public float alphaButtonReleased = 0.3f; // the alpha value of the buttons when they are not down
	}
	
	
	
	protected override void GetInput(out float throttleInput, out float brakeInput, out float steerInput, out float handbrakeInput, out float clutchInput, out bool startEngineInput, out int targetGear) {
		
		clutchInput = 0f;
		startEngineInput = false;
		
		// Tilt is read from the negated y axis and clamped to [-1, 1]; for example, y = -1.4 gives
		// a full right steer of 1.
		steerInput = Mathf.Clamp(-Input.acceleration.y, -1f, 1f);
		
		throttleInput = 0f;
		brakeInput = 0f;
		handbrakeInput = 0f;
		
		bool incrementGear = false;
		bool decrementGear = false;
		
		for (int i = 0; i < Input.touchCount; i++) {
			Touch touch = Input.GetTouch(i);
			
			// Every phase except Ended counts as held, so a finger resting on throttle keeps it at
			// 1 on each call.
			if (touch.phase != TouchPhase.Ended) {

				if (throttleButton != null && throttleButton.texture != null && throttleButton.texture.HitTest(touch.position)) {
					throttleInput = 1f;

					Color c = throttleButton.texture.color;
					c.a = throttleButton.alphaButtonDown;
					throttleButton.texture.color = c;
				}

				if (brakeButton != null && brakeButton.texture != null && brakeButton.texture.HitTest(touch.position)) {
					brakeInput = 1f;

					Color c = brakeButton.texture.color;
					c.a = brakeButton.alphaButtonDown;
					brakeButton.texture.color = c;
				}

				if (handbrakeButton != null && handbrakeButton.texture != null && handbrakeButton.texture.HitTest(touch.position)) {
					handbrakeInput = 1f;

					Color c = handbrakeButton.texture.color;
					c.a = handbrakeButton.alphaButtonDown;
					handbrakeButton.texture.color = c;
				}
			}

			// Gear buttons react only to Began, so a finger held on one shifts once rather than on
			// every call.
			if (touch.phase == TouchPhase.Began) {
				if (gearUpButton != null && gearUpButton.texture != null && gearUpButton.texture.HitTest(touch.position)) {
					incrementGear = true;

					Color c = gearUpButton.texture.color;
					c.a = gearUpButton.alphaButtonDown;
					gearUpButton.texture.color = c;
				}

				if (gearDownButton != null && gearDownButton.texture != null && gearDownButton.texture.HitTest(touch.position)) {
					decrementGear = true;

					Color c = gearDownButton.texture.color;
					c.a = gearDownButton.alphaButtonDown;
					gearDownButton.texture.color = c;
				}
			}
		}

		// The shift is relative to the drivetrain's current gear; if both gear buttons are tapped
		// in the same call they cancel, so gear 3 stays 3.
		targetGear = drivetrain.gear;
		
		if (incrementGear && !decrementGear) targetGear++;
		else if (decrementGear && !incrementGear) targetGear--;
		
		// This reset runs after all touches are seen, so a button held by any finger keeps its
		// down alpha; inputs are only ever 0 or 1, so the epsilon test just means not pressed.
		if (throttleButton != null && throttleButton.texture != null && throttleInput < Mathf.Epsilon) {
			Color c = throttleButton.texture.color;
			c.a = throttleButton.alphaButtonReleased;
			throttleButton.texture.color = c;
		}
		if (brakeButton != null && brakeButton.texture != null && brakeInput < Mathf.Epsilon) {
			Color c = brakeButton.texture.color;
			c.a = brakeButton.alphaButtonReleased;
			brakeButton.texture.color = c;
		}
		if (handbrakeButton != null && handbrakeButton.texture != null && handbrakeInput < Mathf.Epsilon) {
			Color c = handbrakeButton.texture.color;
			c.a = handbrakeButton.alphaButtonReleased;
			handbrakeButton.texture.color = c;
		}
		
		if (gearUpButton != null && gearUpButton.texture != null && !incrementGear) {
			Color c = gearUpButton.texture.color;
			c.a = gearUpButton.alphaButtonReleased;
			gearUpButton.texture.color = c;
		}
		if (gearDownButton != null && gearDownButton.texture != null && !decrementGear) {
			Color c = gearDownButton.texture.color;
			c.a = gearDownButton.alphaButtonReleased;
			gearDownButton.texture.color = c;
		}
	}
}
