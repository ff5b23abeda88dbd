// The host's part of the player: it registers the scenes and assets, runs frames and turns typed
// commands into the input Unity would deliver (pointer clicks, text entry, sliders, keys, contacts),
// and prints what the screen shows as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
	/// <summary>
	/// Colliders currently in contact, kept by touch and part. Each frame in Frames sends a Stay
	/// message for every pair before running the engine frame.
	/// </summary>
	static readonly List<KeyValuePair<Collider, Collider>> s_Touching = new List<KeyValuePair<Collider, Collider>>();

	/// <summary>Sets the data folder, registers the scenes and assets and loads the first scene, "Menu".</summary>
	public static void Start(string dataFolder)
	{
		// Assigned before any scene is registered or loaded.
		Application.persistentDataPath = dataFolder;
		Scenes.Register();
		SceneManager.LoadScene("Menu");
		// Runs one frame after the load request, as every state-changing command does, so the next
		// command sees the result.
		Frames(1);
	}

	public static void Frames(int n)
	{
		for (int i = 0; i < n; i++)
		{
			// Iterates over a copy, because Contact removes pairs whose colliders have been
			// destroyed.
			foreach (var pair in s_Touching.ToList()) Contact(pair.Key, pair.Value, "Stay");
			Engine.Frame();
			// Bodies pushed by Move keep their velocity for one frame only; it is zeroed here,
			// after the frame.
			foreach (var body in s_Moved) if (body) body.velocity = Vector3.zero;
			s_Moved.Clear();
		}
	}

	/// <summary>Runs one typed command and returns what it prints.</summary>
	public static string Execute(string line)
	{
		var output = new StringBuilder();
		line = line.Trim();
		// Blank lines and lines starting with # print nothing.
		if (line.Length == 0 || line.StartsWith("#")) return "";
		// The first token is the command, and line keeps the rest.
		string command = NextToken(ref line);
		try
		{
			switch (command)
			{
				case "scene": SceneManager.LoadScene(line.Trim()); Frames(1); break;
				case "frames": Frames(int.Parse(line.Trim(), CultureInfo.InvariantCulture)); break;
				case "wait": Wait(float.Parse(line.Trim(), CultureInfo.InvariantCulture)); break;
				case "click": WithObject(ref line, output, Click); break;
				// The lambda captures the variable line, and WithObject advances it by ref before
				// calling the action. So in "type Field hello world", Type receives "hello world".
				case "type": WithObject(ref line, output, go => Type(go, line, output)); break;
				case "slide": WithObject(ref line, output, go => Slide(go, line, output)); break;
				case "key":
					{
						string updown = NextToken(ref line);
						// Parsing ignores case. A bad direction or an unknown key name prints the
						// usage line, and no frame runs.
						if (!Enum.TryParse(line.Trim(), true, out KeyCode key) || updown != "down" && updown != "up") { output.AppendLine("usage: key down|up KEY (a KeyCode name)"); break; }
						Input.SetKey(key, updown == "down");
						Frames(1);
						break;
					}
				case "touch":
				case "part":
					{
						// touch and part parse their arguments the same way; the command name
						// decides whether the contact begins or ends.
						var a = FindPath(NextToken(ref line));
						var b = FindPath(NextToken(ref line));
						var ca = a?.GetComponent<Collider>();
						var cb = b?.GetComponent<Collider>();
						// A missing object gives a null collider through ?. and ends up here too.
						if (ca == null || cb == null) { output.AppendLine("both paths must name objects with colliders"); break; }
						Touch(ca, cb, command == "touch");
						Frames(1);
						break;
					}
				case "move": WithObject(ref line, output, go => Move(go, line, output)); break;
				case "show": output.Append(Show(line.Trim())); break;
				case "quit": break;
				default: output.AppendLine("unknown command: " + command); break;
			}
		}
		catch (FormatException) { output.AppendLine("bad number in: " + command + " " + line); }
		return output.ToString();
	}

	static void WithObject(ref string line, StringBuilder output, Action<GameObject> action)
	{
		string path = NextToken(ref line);
		var go = FindPath(path);
		if (go == null) output.AppendLine("no object at " + path);
		else if (!go.activeInHierarchy) output.AppendLine(path + " is not active");
		else { action(go); Frames(1); }
	}

	static void Wait(float seconds)
	{
		// For example, a 1 s wait with a 0.02 s step gives a limit of 51 frames. That limit is
		// used only while the game is paused.
		float end = UnityEngine.Time.time + seconds;
		int limit = Mathf.CeilToInt(seconds / UnityEngine.Time.Step) + 1;
		// The 1e-4 slack stops float rounding from adding one extra frame.
		for (int i = 0; UnityEngine.Time.time < end - 1e-4f; i++)
		{
			// With the game paused (timeScale 0) no game time passes: stop after as many frames as the wait would take.
			if (UnityEngine.Time.timeScale == 0f && i >= limit) break;
			Frames(1);
		}
	}

	/// <summary>A token, or a "quoted token" for names with spaces.</summary>
	static string NextToken(ref string line)
	{
		line = line.TrimStart();
		if (line.StartsWith("\""))
		{
			// An unterminated quote takes the rest of the line. For "\"Main Camera\" x" the token
			// is Main Camera and line becomes "x".
			int end = line.IndexOf('"', 1);
			if (end < 0) end = line.Length;
			string t = line.Substring(1, end - 1);
			line = end + 1 < line.Length ? line.Substring(end + 1) : "";
			if (line.StartsWith(" ")) line = line.Substring(1);
			return t;
		}
		// An unquoted token ends at the first space, and exactly that one space is dropped from
		// the rest.
		int sp = line.IndexOf(' ');
		string token = sp < 0 ? line : line.Substring(0, sp);
		line = sp < 0 ? "" : line.Substring(sp + 1);
		return token;
	}

	/// <summary>
	/// The object at a '/'-separated path of names from a scene root, active or not; NAME[N] is the
	/// N-th (from 1) child (or root) of that name.
	/// </summary>
	public static GameObject FindPath(string path)
	{
		if (string.IsNullOrEmpty(path)) return null;
		// Leading and trailing slashes are ignored.
		string[] parts = path.Trim('/').Split('/');
		int seen = 0;
		foreach (var root in Roots())
		{
			// seen counts only the matching roots when the index is above 1, so in roots A, B, A
			// the path "A[2]/X" starts from the second A. With index 1, every same-named root is
			// tried until one resolves the whole path.
			if (!Matches(root.name, parts[0], out int index) || (index > 1 && ++seen != index)) continue;
			Transform t = root.transform;
			// The descent stops as soon as a part has no match, and the next root is then tried.
			for (int i = 1; i < parts.Length && t != null; i++) t = Child(t, parts[i]);
			if (t != null) return t.gameObject;
		}
		return null;
	}
	static Transform Child(Transform parent, string part)
	{
		int seen = 0;
		foreach (Transform child in parent)
			if (Matches(child.name, part, out int index) && ++seen == index) return child;
		return null;
	}
	static bool Matches(string name, string part, out int index)
	{
		index = 1;
		int open = part.LastIndexOf('[');
		// An exact name match comes first, so an object whose name itself contains brackets still
		// matches.
		if (name == part) return true;
		// For "Wall[2]", open is 4 and the digits are Substring(5, 7 - 4 - 2), giving "2".
		if (open < 0 || !part.EndsWith("]") || !int.TryParse(part.Substring(open + 1, part.Length - open - 2), out index)) return false;
		return name == part.Substring(0, open);
	}
	static IEnumerable<GameObject> Roots() { return Engine.AllRoots(); }

	// ---- input ----
	static GameObject Handler<T>(GameObject go) where T : class
	{
		// Walks from the object up through its parents to the first one carrying a handler, the
		// way a pointer event bubbles.
		for (Transform t = go.transform; t != null; t = t.parent)
			if (t.gameObject.GetComponents<T>().Any()) return t.gameObject;
		return null;
	}
	static void Click(GameObject go)
	{
		var data = new PointerEventData(EventSystem.current) { position = Vector2.zero };
		var down = Handler<IPointerDownHandler>(go);
		// Down, up and click handlers are each looked up separately, so they may sit on different
		// ancestors. Guard reports a failing handler without stopping the rest.
		if (down != null) foreach (var h in down.GetComponents<IPointerDownHandler>()) Guard(() => h.OnPointerDown(data));
		var up = Handler<IPointerUpHandler>(go);
		if (up != null) foreach (var h in up.GetComponents<IPointerUpHandler>()) Guard(() => h.OnPointerUp(data));
		var click = Handler<IPointerClickHandler>(go);
		if (click != null) foreach (var h in click.GetComponents<IPointerClickHandler>()) Guard(() => h.OnPointerClick(data));
	}
	static void Type(GameObject go, string text, StringBuilder output)
	{
		var input = go.GetComponent<InputField>();
		if (input == null) { output.AppendLine(go.name + " has no InputField"); return; }
		// Setting the text and then firing onEndEdit stands for finishing an edit in the field.
		Guard(() => { input.text = text; input.onEndEdit.Invoke(input.text); });
	}
	static void Slide(GameObject go, string value, StringBuilder output)
	{
		var slider = go.GetComponent<Slider>();
		if (slider == null) { output.AppendLine(go.name + " has no Slider"); return; }
		// The parse runs inside Guard, so a bad number is reported through Engine.Report rather
		// than Execute's catch.
		Guard(() => slider.value = float.Parse(value.Trim(), CultureInfo.InvariantCulture));
	}
	/// <summary>Puts the object at X Y Z [RX RY RZ]; for that frame its body moves at the displacement over the frame time.</summary>
	static void Move(GameObject go, string args, StringBuilder output)
	{
		// A bad number here escapes to Execute's FormatException catch.
		float[] v = args.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(a => float.Parse(a, CultureInfo.InvariantCulture)).ToArray();
		if (v.Length != 3 && v.Length != 6) { output.AppendLine("usage: move PATH X Y Z [RX RY RZ]"); return; }
		var target = new Vector3(v[0], v[1], v[2]);
		var body = go.GetComponent<Rigidbody>();
		// The velocity is computed before the position changes. Moving from x 0 to x 1 with a 0.02
		// s step gives 50 units/s for that frame.
		if (body != null) body.velocity = (target - go.transform.position) / UnityEngine.Time.Step;
		go.transform.position = target;
		if (v.Length == 6) go.transform.eulerAngles = new Vector3(v[3], v[4], v[5]);
		if (body != null) s_Moved.Add(body);
	}
	static readonly List<Rigidbody> s_Moved = new List<Rigidbody>();

	static void Guard(Action a)
	{
		try { a(); }
		catch (Exception e) { Engine.Report(e); }
	}

	// ---- contacts ----
	static void Touch(Collider a, Collider b, bool begin)
	{
		var pair = new KeyValuePair<Collider, Collider>(a, b);
		if (begin) { s_Touching.Add(pair); Contact(a, b, "Enter"); }
		else { s_Touching.RemoveAll(p => p.Key == a && p.Value == b || p.Key == b && p.Value == a); Contact(a, b, "Exit"); }
	}
	static void Contact(Collider a, Collider b, string phase)
	{
		// A destroyed collider drops its pair, in the given order only, and no message is sent.
		if (!a || !b) { s_Touching.RemoveAll(p => p.Key == a && p.Value == b); return; }
		// A trigger on either side makes both sides get trigger messages.
		bool trigger = a.isTrigger || b.isTrigger;
		Deliver(a, b, trigger, phase);
		Deliver(b, a, trigger, phase);
	}
	static void Deliver(Collider self, Collider other, bool trigger, string phase)
	{
		var targets = new List<GameObject> { self.gameObject };
		// The attached rigidbody's object, when it is a different object, gets the message too.
		if (self.attachedRigidbody != null && self.attachedRigidbody.gameObject != self.gameObject) targets.Add(self.attachedRigidbody.gameObject);
		// Trigger messages carry the other Collider; collision messages carry a Collision built
		// from the pair.
		object arg = trigger ? (object)other : new Collision(self, other);
		foreach (var go in targets)
			foreach (var mb in go.GetComponents<MonoBehaviour>())
				if (mb.isActiveAndEnabled) Engine.Send(mb, (trigger ? "OnTrigger" : "OnCollision") + phase, arg);
	}

	// ---- the screen as text ----
	public static string Show(string path)
	{
		var sb = new StringBuilder();
		// An empty path prints every root.
		if (path.Length > 0)
		{
			var go = FindPath(path);
			if (go == null) return "no object at " + path + "\n";
			if (!go.activeInHierarchy) return path + " is not active\n";
			Show(go, 0, sb);
		}
		else foreach (var root in Roots()) Show(root, 0, sb);
		return sb.ToString();
	}
	static void Show(GameObject go, int depth, StringBuilder sb)
	{
		// An inactive object is skipped together with its whole subtree.
		if (!go.activeInHierarchy) return;
		sb.Append(new string(' ', depth * 2)).Append(go.name);
		foreach (var c in go.GetComponents<Component>()) Describe(c, sb);
		sb.Append('\n');
		foreach (Transform child in go.transform) Show(child.gameObject, depth + 1, sb);
	}
	static void Describe(Component c, StringBuilder sb)
	{
		switch (c)
		{
			// A Text that is an InputField's text or placeholder is skipped, because the field
			// already prints its value as input=.
			case Text t: if (!(c.GetComponentInParent<InputField>() is InputField field && (field.textComponent == t || field.placeholder == t))) sb.Append("  text=\"").Append(t.text).Append('"'); break;
			case Image i: if (i.sprite != null) sb.Append("  image=").Append(i.sprite.name); break;
			case Toggle tg: sb.Append("  toggle=").Append(tg.isOn ? "on" : "off"); break;
			case Slider s: sb.Append("  slider=").Append(s.value.ToString(CultureInfo.InvariantCulture)); break;
			case InputField f: sb.Append("  input=\"").Append(f.text).Append('"'); break;
			case Button b: sb.Append(b.interactable ? "  [button]" : "  [button, disabled]"); break;
			case Vehicle v:
				Vector3 p = v.transform.position;
				// The 0.# format shows at most one decimal, so 4338.04 prints as 4338.
				sb.Append(string.Format(CultureInfo.InvariantCulture, "  [vehicle at {0:0.#} {1:0.#} {2:0.#}", p.x, p.y, p.z));
				sb.Append(GameController.getInstance() != null && GameController.getInstance().currentVehicle == v ? ", driven]" : "]");
				break;
			case JointConnector j: if (j.curDragableProduct != null) sb.Append("  [hooked ").Append(j.curDragableProduct.name).Append(']'); break;
			case EVP.VehicleController vc:
				if (vc.steerInput != 0f) sb.Append("  steer=").Append(vc.steerInput.ToString(CultureInfo.InvariantCulture));
				break;
			// Appended only when Describe returns a string.
			case Animator a: if (a.Describe() is string state) sb.Append("  [").Append(state).Append(']'); break;
			case UnityStandardAssets.Vehicles.Car.VehicleAIControlHigh car:
				Vector3 at = car.transform.position;
				sb.Append(string.Format(CultureInfo.InvariantCulture, "  [traffic car at {0:0.#} {1:0.#} {2:0.#}{3}]", at.x, at.y, at.z, car.isLightRed ? ", waiting at red" : ""));
				break;
			case MapNavigation n:
				Vector3 d = n.GetDestinationPoint();
				// A route's destination is rounded to whole units.
				sb.Append(n.isActive ? string.Format(CultureInfo.InvariantCulture, "  [route to {0:0} {1:0} {2:0}]", d.x, d.y, d.z) : "  [no route]");
				break;
		}
	}
}
