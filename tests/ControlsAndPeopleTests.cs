/*
 * Checks the on-screen driving controls, the ramp button's show, blink and hide states, the NGUI
 * pedal ramp, how people pick animations, and a set of small behaviours. Blinker and Controls
 * build components by writing their private fields; Clips gives an AnimatedPerson two 1 s clips
 * per named behaviour, and Playing reports the running behaviour by stripping the clip's trailing
 * digit. People are updated by calling AnimatedPersonUpdate after each frame.
 */
using Bus_UI;
using Tests.Support;
using Traffic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Behaviour = Traffic.Behaviour;

namespace Tests
{
	public class ControlsAndPeopleTests : GameTest
	{
		/// <summary>
		/// Two distinct sprites, compared by reference with Assert.Same.
		/// </summary>
		readonly Sprite one = new Sprite { name = "one" }, two = new Sprite { name = "two" };

		/// <summary>A sprite-swapping button that switches every half second.</summary>
		BlinkingButton Blinker(string name)
		{
			var go = new GameObject(name);
			var b = go.AddComponent<BlinkingButton>();
			foreach (var f in new (string, object)[] { ("buttonImageToChange", go.AddComponent<Image>()), ("timeToSwitch", 0.5f), ("imageOne", one), ("imageTwo", two) })
				Set(b, f.Item1, f.Item2);
			return b;
		}

		/// <summary>The game screen's controls: pedals, arrows, handbrake, steering wheel and the ramp button.</summary>
		ControllsUIHandler Controls()
		{
			ControllsUIHandler h = null;
			EngineHost.Build(() =>
			{
				h = new GameObject("Controls").AddComponent<ControllsUIHandler>();
				foreach (string f in new[] { "gas", "brake", "left", "right", "handbrake" })
					Set(h, f, new GameObject(f).AddComponent<RCCUIController>());
				Set(h, "steeringWheel", new GameObject("Wheel").AddComponent<RectTransform>());
				// The ramp button is a Blinker so SwitchBlinkingButton has a BlinkingButton to
				// turn on.
				Set(h, "openDoorsButton", Blinker("Ramp").gameObject);
			});
			return h;
		}

		static bool Shown(ControllsUIHandler h, string control) { return ((Component)Get(h, control)).gameObject.activeSelf; }

		/// <summary>A person with two clips ("Walk1", "Walk2", ...) for each behaviour named in filled, one second each.</summary>
		static void Clips(AnimatedPerson p, string filled)
		{
			// Adds Animation only once, so calling Clips again reuses it.
			if (p.GetComponent<Animation>() == null) p.gameObject.AddComponent<Animation>();
			// "SitDown" sets the sitDownAnimations field with clips "SitDown1" and "SitDown2".
			foreach (string b in filled.Split(' '))
				Set(p, char.ToLower(b[0]) + b.Substring(1) + "Animations", new[] { new AnimationClip { name = b + "1", length = 1f }, new AnimationClip { name = b + "2", length = 1f } });
		}

		static string Playing(AnimatedPerson p)
		{
			var a = p.GetComponent<Animation>();
			// TrimEnd strips the trailing digit: "SitDown2" gives "SitDown"; null when nothing is
			// playing.
			return a.isPlaying ? a.clip.name.TrimEnd('1', '2') : null;
		}

		[Fact]
		public void ControlsDriveTheCarAndTheRampButtonShowsBlinksAndHides()
		{
			StartGame();
			var h = Controls();
			var carObject = new GameObject("Truck");
			carObject.AddComponent<Rigidbody>();
			var car = carObject.AddComponent<RCCCarControllerV2>();
			car.mobileController = true;
			h.SetGuiControllsForCar(car);
			car.Initialize();
			var button = (GameObject)Get(h, "openDoorsButton");
			var blink = button.GetComponent<BlinkingButton>();
			// Hiding also disables the blinking component.
			h.SwitchEnabledStateButton(false);
			Assert.False(button.activeSelf || blink.enabled);

			((RCCUIController)Get(h, "gas")).pressing = true;
			EngineHost.Frames(30);
			Assert.True(car.speed > 0f && car.transform.position.z > 0f);

			h.SwitchEnabledStateButton(true);
			EngineHost.Frames(40);
			Assert.True(button.activeSelf);
			// Shown but not blinking yet, so the image has no sprite.
			Assert.Null(button.GetComponent<Image>().sprite);
			h.SwitchBlinkingButton(true);
			EngineHost.Frames(40);
			// 40 frames is past one 0.5 s switch, landing on the second sprite.
			Assert.Same(two, button.GetComponent<Image>().sprite);
			h.SwitchEnabledStateButton(false);
			Assert.False(button.activeSelf || blink.enabled);

			var pedal = Make<RCCNGUIController>("NGUIPedal");
			pedal.gameObject.SendMessage("OnPress", true);
			EngineHost.Frames(10);
			// The readings fit a rise of 0.05 per frame: 0.5 after 10 frames, held at 1 by frame
			// 30; release brings it back to 0 within 40 frames.
			Assert.Equal(0.5f, pedal.input, 3);
			EngineHost.Frames(20);
			Assert.Equal(1f, pedal.input);
			pedal.gameObject.SendMessage("OnPress", false);
			EngineHost.Frames(40);
			Assert.Equal(0f, pedal.input);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Theory]
		[InlineData(0, false, true)]
		[InlineData(1, true, false)]
		[InlineData(2, false, false)]
		[InlineData(3, true, true)]
		public void ControlSchemeHidesWheelOrArrows(int scheme, bool wheel, bool arrows)
		{
			StartGame();
			SaveScore.Instance.ControlSettings = scheme;
			var h = Controls();
			h.SetGuiControllsForCar(new GameObject("Truck").AddComponent<RCCCarControllerV2>());
			Assert.Equal(wheel, Shown(h, "steeringWheel"));
			Assert.Equal(new[] { arrows, arrows, true, true, true }, new[] { Shown(h, "left"), Shown(h, "right"), Shown(h, "gas"), Shown(h, "brake"), Shown(h, "handbrake") });
		}

		[Fact]
		public void PassengerWalksThePathToItsSeatAndSitsDown()
		{
			var seat = new GameObject("Seat").transform;
			seat.position = new Vector3(4f, 0f, 6f);
			var nodes = new[] { new GameObject("Door").transform, new GameObject("Aisle").transform };
			nodes[0].position = new Vector3(0f, 0f, 2f);
			nodes[1].position = new Vector3(4f, 0f, 2f);
			var p = Make<Passenger>("Passenger", x => Clips(x, "Walk SitDown Sit"));
			p.MySeat = new PlayerVariables.PassengerSeat { placeToSit = seat };
			p.WalkToBus(nodes);
			Assert.Equal("Walk", Playing(p));
			float nearest = float.MaxValue;
			// Stops once the passenger is parented to the seat, with 600 frames as an upper bound.
			for (int i = 0; i < 600 && p.transform.parent != seat; i++)
			{
				EngineHost.Frame();
				p.AnimatedPersonUpdate();
				// The closest approach to the aisle node shows the route went through it instead
				// of cutting straight to the seat.
				nearest = Mathf.Min(nearest, Vector3.Distance(p.transform.position, nodes[1].position));
			}
			Assert.Same(seat, p.transform.parent);
			Assert.Equal(Vector3.zero, p.transform.localPosition);
			Assert.True(nearest < 0.05f);
			Assert.Equal("SitDown", Playing(p));
			// 61 frames is past the 1 s SitDown clip, so it moves on to Sit.
			EngineHost.Frames(61);
			p.AnimatedPersonUpdate();
			Assert.Equal("Sit", Playing(p));
		}

		[Theory]
		[InlineData(Behaviour.Walk, "Walk Idle", "Walk")]
		[InlineData(Behaviour.WalkPanic, "Walk", "Walk")]
		[InlineData(Behaviour.Run, "Walk", "Walk")]
		[InlineData(Behaviour.RunPanic, "Run Walk", "Run")]
		[InlineData(Behaviour.RunPanic, "Walk", "Walk")]
		[InlineData(Behaviour.SitDown, "Sit Idle", "Sit")]
		[InlineData(Behaviour.Sit, "Idle", "Idle")]
		[InlineData(Behaviour.Sit, "Walk", null)]
		public void BehaviourWithoutClipsFallsBack(Behaviour behaviour, string filled, string expected)
		{
			var p = Make<AnimatedPerson>("Person", x => Clips(x, filled));
			p.SwitchAnimation(behaviour);
			p.AnimatedPersonUpdate();
			Assert.Equal(expected, Playing(p));
		}

		[Fact]
		public void SmallBehavioursEnableSpinBlinkAndPoint()
		{
			RandomEnable kept = null, dropped = null;
			RotatingScript spin = null;
			BlinkingButton blink = null;
			Image lamp = null;
			DirectionalArrow arrow = null;
			EngineHost.RegisterScene(Constants.GAME_LEVEL_1_SCENE_NUMBER, () =>
			{
				// Set returns the component, so it can be chained and assigned.
				kept = Set(new GameObject("Kept").AddComponent<RandomEnable>(), "chanceOnEnable", 1f);
				dropped = Set(new GameObject("Dropped").AddComponent<RandomEnable>(), "chanceOnEnable", 0f);
				spin = new GameObject("Spin").AddComponent<RotatingScript>();
				blink = Blinker("Blink");
				var colorBlink = new GameObject("ColorBlink");
				lamp = colorBlink.AddComponent<Image>();
				Set(Set(Set(colorBlink.AddComponent<BlinkingColorButton>(), "buttonImages", new[] { lamp }), "colorOn", Color.green), "colorOff", Color.red);
				arrow = new GameObject("Arrow").AddComponent<DirectionalArrow>();
				arrow.gameObject.AddComponent<MeshRenderer>();
			});
			EngineHost.LoadScene(Constants.GAME_LEVEL_1_SCENE_NUMBER);
			var target = new GameObject("Spot").transform;
			target.position = new Vector3(10f, 0f, 0f);
			arrow.Target = target;
			var image = blink.GetComponent<Image>();
			// Blinks every 0.5 s: no sprite at 20 frames, the second sprite at 40, the first at
			// 70.
			EngineHost.Frames(20);
			Assert.Null(image.sprite);
			EngineHost.Frames(20);
			Assert.Same(two, image.sprite);
			EngineHost.Frames(30);
			Assert.Same(one, image.sprite);

			Assert.True(kept.gameObject.activeSelf);
			Assert.False(dropped.gameObject.activeSelf);
			// After 70 frames the spinner has turned 420 degrees about z, 6 degrees per frame.
			Assert.Equal(0f, Vector3.Distance(spin.transform.up, Quaternion.Euler(0f, 0f, 70 * 6f) * Vector3.up), 3);
			Assert.Equal(0f, Vector3.Distance(arrow.transform.forward, Vector3.right), 3);
			arrow.Target = null;
			// Clearing the target turns off the arrow and its renderer at once, without a frame.
			Assert.False(arrow.enabled || arrow.GetComponent<Renderer>().enabled);
			Assert.Equal(Color.red, lamp.color);	// on at 0.5 s, off at 1 s; a click stops it
			lamp.GetComponent<Button>().Click();
			EngineHost.Frames(40);
			// After the click the lamp stays red for 40 more frames, past the next on switch.
			Assert.Equal(Color.red, lamp.color);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void ArrowOutsideTheGameTurnsOff()
		{
			DirectionalArrow arrow = null;
			EngineHost.RegisterScene(Constants.MENU_SCREEN_SCENE_NUMBER, () =>
			{
				arrow = new GameObject("Arrow").AddComponent<DirectionalArrow>();
				arrow.gameObject.AddComponent<MeshRenderer>();
			});
			EngineHost.LoadScene(Constants.MENU_SCREEN_SCENE_NUMBER);
			// In the menu scene the arrow turns itself and its renderer off.
			Assert.False(arrow.enabled || arrow.GetComponent<Renderer>().enabled);
		}
	}
}
