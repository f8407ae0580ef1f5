/*
 * Holds the game's global static settings and a set of shared helpers used across the client. The
 * static constructor seeds version numbers, timing flags, network and screen state, and creates
 * lists that are later filled from text readers. Input and projection helpers multiply positions
 * by pixelSizeAdjustment so touches, mouse clicks and projected world points share one coordinate
 * space. A keyed byte-swap routine underlies four reversible string and byte-array transforms, and
 * CloneBundle uses the inverse with bpq to rebuild an asset bundle. loadFilterStrings must run
 * before IsValidText and fixString, and loadRandomEngNames must run before the random name
 * builder, or they see empty lists.
 */
namespace SOLVATOR {
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Net.NetworkInformation;
	using System.Text;
	using System.Text.RegularExpressions;
	using ta;
	using UnityEngine;
	using SOLVATOR;
	
	public static class ConfigUtility {
		public const string bnx = "      ";
		/// <summary>
		/// The same six-space indent as bnx, preceded by a newline.
		/// </summary>
		public const string bny = "\n      ";
		/// <summary>
		/// Runs once before any member is first used; the ResPatchFolder initializer runs before
		/// this body.
		/// </summary>
		static ConfigUtility() {
			// Separators accepted by the vector and rect parsers, so "1,2", "1:2" and "1;2" all
			// parse the same way.
			bnz = new char[]{',', ':', ';'};
			MoveArriveDis = 0.1f;
			bob = 0.001f;
			boc = (byte)Application.platform;
			bod = 201;
			boe = 0;
			bof = 0;
			// Joins the three version parts with dots, giving "201.0.0" with the values above.
			clientVersion = bod + "." + boe + "." + bof;
			CurPlatform = SOLVATOR.PlatformFlag.EditorTest;
			deviceInfo = string.Empty;
			fps = 60f;
			time = 0f;
			realTime = 0f;
			flag0005 = false;
			flag001 = false;
			flag002 = false;
			flag005 = false;
			flag010 = false;
			flag020 = false;
			flag050 = false;
			flag100 = false;
			flag300 = false;
			activitySwitch = false;
			activitySwitchAlpha = 1f;
			networkAvailable = false;
			networkIsWifi = false;
			boz = false;
			bpa = 0.15f;
			// Both branches of each of these three conditionals give the same number, so the
			// values are 30, 30 and 150 on every platform.
			bpb = ((RuntimePlatform.Android != Application.platform) ? 30f : 30f);
			bpc = ((RuntimePlatform.Android != Application.platform) ? 30f : 30f);
			bpd = ((RuntimePlatform.Android != Application.platform) ? 150f : 150f);
			screenWidth = 0;
			screenHeight = 0;
			pixelSizeAdjustment = 0f;
			uiWidth = 0f;
			uiHeight = 0f;
			bpj = new string[]{aax.sg(), aax.sH(), aax.sh(), aax.sI(), aax.si(), aax.sJ(), aax.sj(), aax.sK(), aax.sk(), aax.sL(), aax.sl(), aax.sM(), aax.sm(), aax.sN(), aax.sn(), aax.sO(), aax.so(), aax.sP(), aax.sp(), aax.sQ(), aax.sq(), aax.sR(), aax.sr(), aax.sS(), aax.ss(), aax.sT(), aax.st(), aax.sU(), aax.su(), aax.sV(), aax.sv()};
			bpk = new List<string>();
			bpl = new List<string>();
			bpm = new List<string>();
			bpn = new List<string>();
			bpo = new List<string>();
			// UTF-8 bytes of the device's unique identifier.
			bpp = Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier);
			bpq = aax.sW();
		}
		
		public static char[] bnz;
		
		public static float MoveArriveDis;
		public static float bob;
		
		public static byte boc;
		public static ushort bod;
		public static ushort boe;
		public static ushort bof;
		public static string clientVersion;
		public static PlatformFlag CurPlatform;
		public static string deviceInfo;
		public static string ResPatchFolder = "patch";
		
		public static float fps;
		/// <summary>
		/// Both wave helpers, A(float) and a(float), read this value; this class only sets it to
		/// zero in the constructor.
		/// </summary>
		public static float time;
		public static float realTime;
		public static bool flag0005;
		public static bool flag001;
		public static bool flag002;
		public static bool flag005;
		
		public static bool flag010;
		public static bool flag020;
		public static bool flag050;
		public static bool flag100;
		public static bool flag300;
		public static bool activitySwitch;
		
		public static float activitySwitchAlpha;
		public static bool networkAvailable;
		public static bool networkIsWifi;
		
		public static bool boz;
		public static float bpa;
		
		public static float bpb;
		public static float bpc;
		public static float bpd;
		
		public static int screenWidth;
		public static int screenHeight;
		/// <summary>
		/// Multiplies every touch, mouse and projected screen position in this class, and divides
		/// the input of A(Vector3, Camera); it starts at 0 until something assigns it.
		/// </summary>
		public static float pixelSizeAdjustment;
		public static float uiWidth;
		/// <summary>
		/// Used by A(bool) to flip y so it is measured from the top.
		/// </summary>
		public static float uiHeight;
		
		public static readonly string[] bpj;
		/// <summary>
		/// Filter words loaded by loadFilterStrings and matched by IsValidText and fixString.
		/// </summary>
		public static List<string> bpk;
		/// <summary>
		/// bpl and bpn hold the Boy prefixes and suffixes, and bpm and bpo hold the others, as
		/// filled by loadRandomEngNames.
		/// </summary>
		public static List<string> bpl;
		public static List<string> bpm;
		public static List<string> bpn;
		public static List<string> bpo;
		
		public static byte[] bpp;
		/// <summary>
		/// Key string passed to the inverse byte transform in CloneBundle.
		/// </summary>
		public static string bpq;
		
		/// <summary>
		/// A square wave: true while the whole part of time*speed is even. With time 1.3 and speed
		/// 2, phase is 2.6, step is 2, so it returns true; at phase 3.x it returns false.
		/// </summary>
		public static bool A(float speed) {
			float phase;
			int step;
			phase = (time * speed);
			step = ((int)(phase));
			return ((step % 2) == 0);
		}
		/// <summary>
		/// A triangle wave from 0 to 1 and back. With phase 2.6 the step is even, so it returns
		/// 0.6; with phase 3.6 the step is odd, so it returns 1 - 0.6 = 0.4.
		/// </summary>
		public static float a(float speed) {
			float phase;
			int step;
			float fraction;
			phase = (time * speed);
			step = ((int)(phase));
			fraction = (phase - step);
			return ((step % 2) == 0 ? fraction : (1f - fraction));
		}
		public static bool checkNetworkAvailable() {
			return Application.internetReachability != NetworkReachability.NotReachable;
		}
		/// <summary>
		/// Only local-area-network reachability counts as Wi-Fi here; carrier data returns false.
		/// </summary>
		public static bool checkNetworkIsWifi() {
			return Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork;
		}
		public static bool isBackKeyDown() {
			return Input.GetKeyDown(KeyCode.Escape);
		}
		public static void showUserInfo(string dbid) {
			// A non-numeric dbid parses as 0 before the uint cast.
			UIPlayerMenu.showMenu_1((uint)ParseInt(dbid), string.Empty);
		}
		
		/// <summary>
		/// Returns the bytes of the first network adapter whose physical address prints as a
		/// non-empty string. If enumeration throws or no adapter has one, it falls back to two
		/// fixed bytes followed by the four BitConverter bytes of graphicsDeviceID.
		/// </summary>
		public static byte[] A() {
			try {
				NetworkInterface[] interfaces;
				foreach (NetworkInterface adapter in (interfaces = NetworkInterface.GetAllNetworkInterfaces())) {
					System.Net.NetworkInformation.PhysicalAddress address;
					if (!string.IsNullOrEmpty((address = adapter.GetPhysicalAddress()).ToString())) {
						return address.GetAddressBytes();
					}
				}
			} catch (Exception) {
				Debug.LogWarning(aax.sw());
			}
			return A(new byte[]{165, 78}, BitConverter.GetBytes(SystemInfo.graphicsDeviceID));
		}
		public static void submitWebUpdateUrl(string url) {
			// A URL that already contains the aax.sX() text is opened unchanged; any other URL
			// gets the aax.ps() text in front.
			if (url.Contains(aax.sX())) {
				Application.OpenURL(url);
			} else {
				Application.OpenURL(aax.ps() + url);
			}
		}
		
		/// <summary>
		/// Scales the current UI touch position, and by default flips y so it is measured from the
		/// top. With pixelSizeAdjustment 2, uiHeight 1280 and pos (100, 200), the result is (200,
		/// 880). With no current touch it returns zero.
		/// </summary>
		public static Vector2 A(bool flipY = true) {
			if (UICamera.currentTouch != null) {
				Vector2 position;
				position = UICamera.currentTouch.pos;
				position.x *= pixelSizeAdjustment;
				position.y *= pixelSizeAdjustment;
				if (flipY) {
					position.y = (uiHeight - position.y);
				}
				return position;
			}
			return Vector2.zero;
		}
		public static Vector2 GetScreenPosition(Vector3 worldPosition, Camera camera, bool checkInFront = true) {
			if (camera != null) {
				Transform cameraTransform;
				Vector3 cameraPosition;
				Vector3 aheadPosition;
				Vector2 screenPosition;
				cameraTransform = camera.transform;
				cameraPosition = cameraTransform.position;
				// A point 0.01 ahead of the camera is nearer to a target in front of the camera
				// than the camera itself is, so comparing the two squared distances tells front
				// from behind without a dot product.
				aheadPosition = cameraPosition + (cameraTransform.forward * 0.01f);
				if ((A(aheadPosition, worldPosition) < A(cameraPosition, worldPosition)) || !checkInFront) {
					screenPosition = ((Vector2)(camera.WorldToScreenPoint(worldPosition)));
					screenPosition.x *= pixelSizeAdjustment;
					screenPosition.y *= pixelSizeAdjustment;
					return screenPosition;
				}
				// A far off-screen sentinel for points behind the camera; a null camera gives zero
				// instead.
				return new Vector2(99999f, 99999f);
			}
			return Vector2.zero;
		}
		/// <summary>
		/// Reverses the pixelSizeAdjustment scaling before unprojecting, so pixelSizeAdjustment
		/// must be non-zero. The z component is passed through unchanged to ScreenToWorldPoint.
		/// </summary>
		public static Vector3 A(Vector3 screenPosition, Camera camera) {
			if (camera != null) {
				screenPosition.x /= pixelSizeAdjustment;
				screenPosition.y /= pixelSizeAdjustment;
				return camera.ScreenToWorldPoint(screenPosition);
			}
			return Vector3.zero;
		}
		/// <summary>
		/// The first touch that began this frame wins; only when no touch began does a press of
		/// mouse button 0, 1 or 2 count. The position is scaled like the other input helpers.
		/// </summary>
		public static bool A(out Vector2 position) {
			for (int touchIndex = 0; touchIndex < Input.touchCount; touchIndex++) {
				Touch touch = Input.GetTouch(touchIndex);
				if (touch.phase == TouchPhase.Began) {
					position = touch.position;
					position.x *= pixelSizeAdjustment;
					position.y *= pixelSizeAdjustment;
					return true;
				}
			}
			if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2)) {
				position = Input.mousePosition;
				position.x *= pixelSizeAdjustment;
				position.y *= pixelSizeAdjustment;
				return true;
			}
			position = Vector2.zero;
			return false;
		}
		/// <summary>
		/// Mirrors A(out Vector2), using touches that ended and mouse buttons released this frame.
		/// </summary>
		public static bool GetTouchUp(out Vector2 position) {
			for (int touchIndex = 0; touchIndex < Input.touchCount; touchIndex++) {
				Touch touch = Input.GetTouch(touchIndex);
				if (touch.phase == TouchPhase.Ended) {
					position = touch.position;
					position.x *= pixelSizeAdjustment;
					position.y *= pixelSizeAdjustment;
					return true;
				}
			}
			if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1) || Input.GetMouseButtonUp(2)) {
				position = Input.mousePosition;
				position.x *= pixelSizeAdjustment;
				position.y *= pixelSizeAdjustment;
				return true;
			}
			position = Vector2.zero;
			return false;
		}
		public static void A(UIButton button, string normalSprite, string hoverSprite, string pressedSprite, string disabledSprite) {
			if (button != null) {
				button.normalSprite = normalSprite;
				button.hoverSprite = normalSprite;
				button.pressedSprite = pressedSprite;
				button.disabledSprite = disabledSprite;
			}
		}
		/// <summary>
		/// Keeps only the text before the first comma of each non-empty line. With a null reader
		/// the list is left cleared.
		/// </summary>
		public static void loadFilterStrings(StringReader reader) {
			bpk.Clear();
			if (reader != null) {
				string line;
				while ((line = reader.ReadLine()) != null) {
					if (string.IsNullOrEmpty(line)) {
						continue;
					}
					bpk.Add(line.Split(',')[0]);
				}
				reader.Close();
			}
		}
		/// <summary>
		/// Skips the first line as a header, and skips rows with fewer than two columns. Column 1
		/// picks the list: 0 for bpl, 1 for bpn, 2 for bpm, 3 for bpo. Any other number drops the
		/// row, and a non-numeric value parses as 0, so that row lands in bpl. For example, the row
		/// "Al,0" adds "Al" to bpl.
		/// </summary>
		public static void loadRandomEngNames(StringReader reader) {
			bpl.Clear();
			bpm.Clear();
			bpn.Clear();
			bpo.Clear();
			if (reader != null) {
				reader.ReadLine();
				string line;
				while ((line = reader.ReadLine()) != null) {
					string[] columns;
					if ((columns = line.Split(new char[]{','})).Length < 2) {
						continue;
					}
					switch (ParseInt(columns[1])) {
						case 0:
							bpl.Add(columns[0]);
							continue;
						case 1:
							bpn.Add(columns[0]);
							continue;
						case 2:
							bpm.Add(columns[0]);
							continue;
						case 3:
							bpo.Add(columns[0]);
							continue;
					}
				}
				reader.Close();
			}
		}
		
		/// <summary>
		/// Returns the character if it is an ASCII digit, letter or underscore, otherwise '\0';
		/// text and charIndex are not read.
		/// </summary>
		public static char A(string text, int charIndex, char addedChar) {
			if (addedChar < '0' || addedChar > '9') {
				if (addedChar < 'A' || addedChar > 'Z') {
					if (addedChar < 'a' || addedChar > 'z') {
						if (addedChar != '_') {
							return '\0';
						}
					}
				}
			}
			return addedChar;
		}
		public static char a(string text, int charIndex, char addedChar) {
			if (addedChar < '0' || addedChar > '9') {
				if (addedChar < 'A' || addedChar > 'Z') {
					if (addedChar < 'a' || addedChar > 'z') {
						if (addedChar != '_') {
							return '\0';
						}
					}
				}
			}
			return addedChar;
		}
		/// <summary>
		/// Like A(string, int, char), but also accepts '@' and '.'.
		/// </summary>
		public static char B(string text, int charIndex, char addedChar) {
			if (addedChar < '0' || addedChar > '9') {
				if (addedChar < 'A' || addedChar > 'Z') {
					if (addedChar < 'a' || addedChar > 'z') {
						if (addedChar != '_' && addedChar != '@' && addedChar != '.') {
							return '\0';
						}
					}
				}
			}
			return addedChar;
		}
		/// <summary>
		/// Like A(string, int, char), but also accepts character codes 19968 through 40869
		/// inclusive.
		/// </summary>
		public static char b(string text, int charIndex, char addedChar) {
			if (addedChar < '0' || addedChar > '9') {
				if (addedChar < 'A' || addedChar > 'Z') {
					if (addedChar < 'a' || addedChar > 'z') {
						if (addedChar != '_') {
							if (addedChar < 19968 || addedChar > 40869) {
								return '\0';
							}
						}
					}
				}
			}
			return addedChar;
		}
		
		public static bool a(string text) {
			// Matches the whole text against the regular expression returned by aax.sx().
			return Regex.IsMatch(text, aax.sx());
		}
		/// <summary>
		/// Does a case-sensitive substring check against every loaded filter word. When the list is
		/// empty, every text is valid.
		/// </summary>
		public static bool IsValidText(this string text) {
			foreach (string word in bpk) {
				if (text.Contains(word)) {
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Replaces the words in list order, so later words are matched against text that earlier
		/// words have already masked.
		/// </summary>
		public static string fixString(string text) {
			string mask;
			mask = aax.sY();
			foreach (string word in bpk) {
				text = text.Replace(word, mask);
			}
			return text;
		}
		
		/// <summary>
		/// Boy draws from bpl and bpn; every other value draws from bpm and bpo. The integer
		/// Random.Range excludes its upper bound, so every index is valid. If either list is empty,
		/// it returns the aax.aG() text.
		/// </summary>
		public static string A(SOLVATOR.Sex sex) {
			int prefixCount;
			int suffixCount;
			List<string> prefixes;
			List<string> suffixes;
			if (sex == SOLVATOR.Sex.Boy) {
				prefixes = bpl;
				suffixes = bpn;
			} else {
				prefixes = bpm;
				suffixes = bpo;
			}
			if ((prefixCount = prefixes.Count) == 0 || (suffixCount = suffixes.Count) == 0) {
				return aax.aG();
			}
			return prefixes[UnityEngine.Random.Range(0, prefixCount)] + suffixes[UnityEngine.Random.Range(0, suffixCount)];
		}
		
		/// <summary>
		/// Writes each byte as lowercase hex, adds the aax.QE() text before bytes below 16, and
		/// puts aax.aY() between bytes. An empty array gives an empty string.
		/// </summary>
		public static string A(byte[] bytes) {
			string text;
			text = string.Empty;
			for (int index = 0; index < bytes.Length; index++) {
				if (!string.IsNullOrEmpty(text)) {
					text += aax.aY();
				}
				if (bytes[index] < 16) {
					text += aax.QE();
				}
				text += Convert.ToString(bytes[index], 16);
			}
			return text;
		}
		/// <summary>
		/// Reads the key as dash-separated pairs; an odd trailing field is ignored. The first
		/// field's two hex digits are start positions in block units, and the second field is a hex
		/// amount scaled to length/255. For a 32-byte text and key "1A-FF": block is 2, the starts
		/// are 2 and 20, count is 32, and the forward swap stops after 12 pairs when the second
		/// index reaches 32. Any exception gives an empty string.
		/// </summary>
		public static string A(string text, string key) {
			byte[] data;
			string[] parts;
			int pairCount;
			int length;
			int block;
			int index;
			string positions;
			string amount;
			int first;
			int second;
			int count;
			try {
				data = Encoding.UTF8.GetBytes(text);
				parts = key.Split(new char[]{'-'});
				pairCount = (parts.Length / 2);
				length = data.Length;
				block = Mathf.Max(length / 16, 1);
				for (index = 0; index < pairCount; index++) {
					positions = parts[index * 2];
					amount = parts[index * 2 + 1];
					first = block * Convert.ToInt32(positions.Substring(0, 1), 16);
					second = block * Convert.ToInt32(positions.Substring(1, 1), 16);
					// Equal starts would swap bytes with themselves, so the second run is moved
					// half the length further.
					if (first == second) {
						second += length / 2;
					}
					if (first >= length) {
						first %= length;
					}
					if (second >= length) {
						second %= length;
					}
					count = Convert.ToInt32(amount, 16) * length / 255;
					A(data, first, second, count);
				}
				return Convert.ToBase64String(data);
			} catch (Exception) {
				return string.Empty;
			}
		}
		/// <summary>
		/// Inverts A(string, string). Swapping never changes the length, so block, starts and
		/// counts come out identical. Undoing the pairs last-to-first with the backward swap
		/// replays every single swap in exact reverse order, which matters when runs overlap.
		/// </summary>
		public static string a(string text, string key) {
			byte[] data;
			string[] parts;
			int pairCount;
			int length;
			int block;
			int index;
			string positions;
			int first;
			int second;
			int count;
			try {
				data = Convert.FromBase64String(text);
				parts = key.Split(new char[]{'-'});
				pairCount = (parts.Length / 2);
				length = data.Length;
				block = Mathf.Max(length / 16, 1);
				for (index = pairCount - 1; index >= 0; index--) {
					positions = parts[index * 2];
					first = block * Convert.ToInt32(positions.Substring(0, 1), 16);
					second = block * Convert.ToInt32(positions.Substring(1, 1), 16);
					if (first == second) {
						second += length / 2;
					}
					if (first >= length) {
						first %= length;
					}
					if (second >= length) {
						second %= length;
					}
					count = Convert.ToInt32(parts[index * 2 + 1], 16) * length / 255;
					A(data, first, second, count, true);
				}
				return Encoding.UTF8.GetString(data, 0, data.Length);
			} catch (Exception) {
				return string.Empty;
			}
		}
		/// <summary>
		/// The byte-array form uses the hex amount as a raw count, with no scaling, no equal-start
		/// shift and no wrap. It mutates and returns the same array. It has no try block, so a bad
		/// key throws.
		/// </summary>
		public static byte[] A(byte[] data, string key) {
			int block;
			string[] parts;
			int pairCount;
			int index;
			string positions;
			int first;
			int second;
			int count;
			block = Mathf.Max(data.Length / 16, 1);
			parts = key.Split(new char[]{'-'});
			for (pairCount = parts.Length / 2, index = 0; index < pairCount; index++) {
				positions = parts[index * 2];
				first = block * Convert.ToInt32(positions.Substring(0, 1), 16);
				second = block * Convert.ToInt32(positions.Substring(1, 1), 16);
				count = Convert.ToInt32(parts[index * 2 + 1], 16);
				A(data, first, second, count);
			}
			return data;
		}
		/// <summary>
		/// Applies the pairs of A(byte[], string) last-to-first with the backward swap, restoring
		/// the array in place.
		/// </summary>
		public static byte[] a(byte[] data, string key) {
			int block;
			string[] parts;
			int pairCount;
			int index;
			string positions;
			int first;
			int second;
			int count;
			block = Mathf.Max(data.Length / 16, 1);
			parts = key.Split(new char[]{'-'});
			pairCount = (parts.Length / 2);
			for (index = pairCount - 1; index >= 0; index--) {
				positions = parts[index * 2];
				first = block * Convert.ToInt32(positions.Substring(0, 1), 16);
				second = block * Convert.ToInt32(positions.Substring(1, 1), 16);
				count = Convert.ToInt32(parts[index * 2 + 1], 16);
				A(data, first, second, count, true);
			}
			return data;
		}
		
		public static AssetBundle CloneBundle(AssetBundle bundle) {
			UnityEngine.Object[] assets;
			TextAsset textAsset;
			byte[] data;
			AssetBundle result;
			// The first loaded asset must be a TextAsset, or the cast yields null and the next
			// line throws.
			assets = bundle.LoadAll();
			textAsset = (assets[0] as TextAsset);
			data = a(textAsset.bytes, bpq);
			result = AssetBundle.CreateFromMemoryImmediate(data);
			// The bytes are already copied out and the new bundle built, so the source can be
			// unloaded along with its loaded objects.
			bundle.Unload(true);
			return result;
		}
		
		/// <summary>
		/// Splits into at most two parts, so "1,2,3" leaves "2,3" in the second part and
		/// float.Parse throws. A single value throws when the second index is read. Parsing uses
		/// the invariant culture, so '.' is the decimal point.
		/// </summary>
		public static Vector2 C(string text) {
			string[] parts;
			if (string.IsNullOrEmpty(text)) {
				return Vector2.zero;
			}
			parts = text.Split(bnz, 2);
			return new Vector2(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture));
		}
		public static Vector3 ParseVector(this string text) {
			string[] parts;
			if (string.IsNullOrEmpty(text)) {
				return Vector3.zero;
			}
			parts = text.Split(bnz, 3);
			return new Vector3(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture));
		}
		public static Vector4 D(string text) {
			string[] parts;
			if (string.IsNullOrEmpty(text)) {
				return Vector4.zero;
			}
			parts = text.Split(bnz, 4);
			return new Vector4(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture), float.Parse(parts[3], CultureInfo.InvariantCulture));
		}
		/// <summary>
		/// Reads xMin, yMin, xMax, yMax in that order. Unlike the vector parsers, it has no guard
		/// for null or empty text.
		/// </summary>
		public static Rect d(string text) {
			string[] parts;
			parts = text.Split(bnz, 4);
			return Rect.MinMaxRect(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture), float.Parse(parts[3], CultureInfo.InvariantCulture));
		}
		
		/// <summary>
		/// Round-trips the text through UTF-8 and UTF-16 bytes and returns the decoded string; e
		/// does the same in the other order.
		/// </summary>
		public static string E(string text) {
			byte[] utf8Bytes;
			byte[] unicodeBytes;
			utf8Bytes = Encoding.UTF8.GetBytes(text);
			unicodeBytes = Encoding.Convert(Encoding.UTF8, Encoding.Unicode, utf8Bytes);
			return Encoding.Unicode.GetString(unicodeBytes, 0, unicodeBytes.Length);
		}
		public static string e(string text) {
			byte[] unicodeBytes;
			byte[] utf8Bytes;
			unicodeBytes = Encoding.Unicode.GetBytes(text);
			utf8Bytes = Encoding.Convert(Encoding.Unicode, Encoding.UTF8, unicodeBytes);
			return Encoding.UTF8.GetString(utf8Bytes, 0, utf8Bytes.Length);
		}
		
		/// <summary>
		/// Squared distance, with no square root; use it only to compare against other squared
		/// values. a(Vector3, Vector3) drops y, and A(Vector2, Vector2) is the 2D form.
		/// </summary>
		public static float A(Vector3 from, Vector3 to) {
			float dx, dy, dz;
			dx = (from.x - to.x);
			dy = (from.y - to.y);
			dz = (from.z - to.z);
			return dx * dx + dy * dy + dz * dz;
		}
		public static float a(Vector3 from, Vector3 to) {
			float dx, dz;
			dx = (from.x - to.x);
			dz = (from.z - to.z);
			return dx * dx + dz * dz;
		}
		public static float A(Vector2 from, Vector2 to) {
			float dx, dy;
			dx = (from.x - to.x);
			dy = (from.y - to.y);
			return dx * dx + dy * dy;
		}
		/// <summary>
		/// Each axis must differ by no more than tolerance, and a difference exactly equal to
		/// tolerance passes. p2pDisNoY skips y.
		/// </summary>
		public static bool Equal(Vector3 first, Vector3 second, float tolerance) {
			if (Mathf.Abs(first.x - second.x) > tolerance) {
				return false;
			}
			if (Mathf.Abs(first.y - second.y) > tolerance) {
				return false;
			}
			if (Mathf.Abs(first.z - second.z) > tolerance) {
				return false;
			}
			return true;
		}
		public static bool p2pDisNoY(Vector3 first, Vector3 second, float tolerance) {
			if (Mathf.Abs(first.x - second.x) > tolerance) {
				return false;
			}
			if (Mathf.Abs(first.z - second.z) > tolerance) {
				return false;
			}
			return true;
		}
		public static bool Equal(Vector2 first, Vector2 second, float tolerance) {
			if (Mathf.Abs(first.x - second.x) > tolerance) {
				return false;
			}
			if (Mathf.Abs(first.y - second.y) > tolerance) {
				return false;
			}
			return true;
		}
		/// <summary>
		/// Compares components only, so q and -q, which are the same rotation, compare unequal.
		/// </summary>
		public static bool A(Quaternion first, Quaternion second, float tolerance) {
			if (Mathf.Abs(first.x - second.x) > tolerance) {
				return false;
			}
			if (Mathf.Abs(first.y - second.y) > tolerance) {
				return false;
			}
			if (Mathf.Abs(first.z - second.z) > tolerance) {
				return false;
			}
			if (Mathf.Abs(first.w - second.w) > tolerance) {
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Gives the angle in degrees from the dot product, which assumes unit inputs; clamping
		/// keeps rounding error from making Acos return NaN. For (1,0,0) and (0,0,1) the result is
		/// 90. b uses only x and z.
		/// </summary>
		public static float B(Vector3 from, Vector3 to) {
			return Mathf.Acos(Mathf.Clamp(from.x * to.x + from.y * to.y + from.z * to.z, -1f, 1f)) * Mathf.Rad2Deg;
		}
		public static float b(Vector3 from, Vector3 to) {
			return Mathf.Acos(Mathf.Clamp(from.x * to.x + from.z * to.z, -1f, 1f)) * Mathf.Rad2Deg;
		}
		public static float a(Vector2 from, Vector2 to) {
			return Mathf.Acos(Mathf.Clamp(from.x * to.x + from.y * to.y, -1f, 1f)) * Mathf.Rad2Deg;
		}
		
		/// <summary>
		/// Moves toward target by rate times the remaining gap, at least minStep, and never past
		/// target. With target 10, rate 0.1 and minStep 0.5: from 0 it steps 1; from 9.8 it steps
		/// 0.5 and is clamped to 10. Equal values return unchanged.
		/// </summary>
		public static float A(float current, float target, float rate, float minStep) {
			float step;
			if (current < target) {
				step = (target - current) * rate;
				if (step < minStep) {
					step = minStep;
				}
				current += step;
				if (current > target) {
					current = target;
				}
			} else {
				if (current > target) {
					float downStep;
					downStep = (current - target) * rate;
					if (downStep < minStep) {
						downStep = minStep;
					}
					current -= downStep;
					if (current < target) {
						current = target;
					}
				}
			}
			return current;
		}
		/// <summary>
		/// Uses unscaled delta time so smoothing continues while Time.timeScale is 0, with no speed
		/// cap. a wraps around 360 degrees.
		/// </summary>
		public static float SmoothDamp(float current, float target, ref float velocity, float smoothTime) {
			return Mathf.SmoothDamp(current, target, ref velocity, smoothTime, float.PositiveInfinity, Time.unscaledDeltaTime);
		}
		public static float a(float current, float target, ref float velocity, float smoothTime) {
			return Mathf.SmoothDampAngle(current, target, ref velocity, smoothTime, float.PositiveInfinity, Time.unscaledDeltaTime);
		}
		/// <summary>
		/// 0.017453 converts degrees to radians. Yaw 0 and pitch 0 give (0, 0, distance); yaw 90
		/// gives (distance, 0, 0); positive pitch raises y.
		/// </summary>
		public static Vector3 toVector3xz(float yaw, float pitch, float distance) {
			float cosYaw;
			float cosPitch;
			float sinYaw;
			float sinPitch;
			cosYaw = Mathf.Cos(yaw * 0.017453f);
			cosPitch = Mathf.Cos(-pitch * 0.017453f);
			sinYaw = Mathf.Sin(yaw * 0.017453f);
			sinPitch = Mathf.Sin(pitch * 0.017453f);
			return new Vector3(distance * cosPitch * sinYaw, distance * sinPitch, distance * cosPitch * cosYaw);
		}
		/// <summary>
		/// Solves both segments in parametric form. For (0,0)-(2,2) against (0,2)-(2,0), the
		/// denominator is 8 and both parameters are 0.5, so the result is true. Parameters of
		/// exactly 0 or 1 count, so touching endpoints intersect.
		/// </summary>
		public static bool A(Vector2 start1, Vector2 end1, Vector2 start2, Vector2 end2) {
			float dx1, dx2, dy1, dy2, denominator;
			float offsetX, offsetY, first;
			float second;
			dx1 = (end1.x - start1.x);
			dx2 = (start2.x - end2.x);
			dy1 = (end1.y - start1.y);
			dy2 = (start2.y - end2.y);
			denominator = (dx1 * dy2 - dx2 * dy1);
			// A near-zero denominator means parallel or collinear segments, which return false
			// even when they overlap.
			if (denominator <= Mathf.Epsilon && denominator >= -Mathf.Epsilon) {
				return false;
			}
			offsetX = (start2.x - start1.x);
			offsetY = (start2.y - start1.y);
			first = ((offsetX * dy2 - dx2 * offsetY) / denominator);
			if (first > 1f || first < 0f) {
				return false;
			}
			second = ((dx1 * offsetY - offsetX * dy1) / denominator);
			if (second > 1f || second < 0f) {
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Accepts "true" or "false" in any letter case; otherwise an integer above zero means
		/// true. So "2" is true, while "-1" and "abc" are false.
		/// </summary>
		public static bool ParseBool(this string text) {
			bool flag;
			int number;
			flag = false;
			if (bool.TryParse(text, out flag)) {
				return flag;
			}
			number = 0;
			int.TryParse(text, out number);
			return number > 0;
		}
		public static int ParseInt(this string text) {
			int value;
			value = 0;
			// Uses the current culture; a failed parse, including null, leaves 0.
			int.TryParse(text, out value);
			return value;
		}
		public static float ParseNum(this string text) {
			float value;
			value = 0f;
			// Uses the invariant culture with thousands separators allowed, so "1,234.5" gives
			// 1234.5; a failed parse gives 0.
			float.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value);
			return value;
		}
		public static long g(string text) {
			long value;
			value = 0L;
			long.TryParse(text, out value);
			return value;
		}
		/// <summary>
		/// Empty or non-numeric parts become 0, so "3;;5" gives [3, 0, 5]. Null text throws.
		/// </summary>
		public static int[] ParseIDs(this string text, char separator = ';') {
			string[] parts;
			int count;
			int[] values;
			int index;
			parts = text.Split(new char[]{separator});
			count = parts.Length;
			values = new int[count];
			for (index = 0; index < count; index++) {
				values[index] = ParseInt(parts[index]);
			}
			return values;
		}
		/// <summary>
		/// Returns the decimal digit at that position: value 4732 with digit 2 gives 4732 / 100 =
		/// 47, and 47 % 10 = 7. A negative value gives a negative digit.
		/// </summary>
		public static int A(int value, int digit) {
			return value / Mathf.RoundToInt((Mathf.Pow(10f, digit)) + Mathf.Epsilon) % 10;
		}
		
		/// <summary>
		/// A divisor within Epsilon of zero returns 0 instead of infinity or NaN.
		/// </summary>
		public static float safeDivide(float dividend, float divisor) {
			if (divisor > Mathf.Epsilon || divisor < -Mathf.Epsilon) {
				return dividend / divisor;
			}
			return 0f;
		}
		public static Vector3 DivideScale(Vector3 dividend, Vector3 divisor) {
			Vector3 result;
			result.x = safeDivide(dividend.x, divisor.x);
			result.y = safeDivide(dividend.y, divisor.y);
			result.z = safeDivide(dividend.z, divisor.z);
			return result;
		}
		
		public static string A(Dictionary<string, object> values, string key) {
			object value;
			Type type;
			if (values.ContainsKey(key)) {
				value = values[key];
				if ((type = value.GetType()).Equals(typeof(string))) {
					return (string)value;
				}
				return aax.sy();
			}
			return aax.sZ();
		}
		public static string A(string format, object[] args) {
			string result;
			try {
				result = string.Format(format, args);
			} catch (Exception) {
				result = aax.sz();
			}
			return result;
		}
		/// <summary>
		/// Multiplies local scales up the parent chain until root. includeRoot decides whether
		/// root's own scale is multiplied in before stopping. If root is not an ancestor, the walk
		/// continues to the top of the hierarchy.
		/// </summary>
		public static Vector3 getScale(Transform target, Transform root, bool includeSelf, bool includeRoot) {
			Vector3 scale;
			Transform parent;
			scale = (includeSelf ? target.localScale : Vector3.one);
			if (root != target) {
				for (parent = target.parent; parent != null; parent = parent.parent) {
					if (includeRoot) {
						scale.Scale(parent.localScale);
						if (parent == root) {
							break;
						}
					} else {
						if (parent == root) {
							break;
						}
						scale.Scale(parent.localScale);
					}
				}
			}
			return scale;
		}
		/// <summary>
		/// Prefers the first SkinnedMeshRenderer found over a MeshFilter. Unscaled shared-mesh
		/// bounds are used, with mesh y and z swapped into size.z and size.y. For the skinned case
		/// x is halved. If neither component is found, size stays minSize.
		/// </summary>
		public static void A(GameObject target, Vector3 minSize, out Vector3 size) {
			Vector3 halfSize;
			SkinnedMeshRenderer skinnedRenderer;
			MeshFilter meshFilter;
			Vector3 meshSize;
			Vector3 skinnedSize;
			size = minSize;
			if ((skinnedRenderer = target.GetComponentInChildren<SkinnedMeshRenderer>()) != null) {
				skinnedSize = skinnedRenderer.sharedMesh.bounds.size;
				halfSize = skinnedSize;
				halfSize.x *= 0.5f;
				size.x = Mathf.Max(size.x, halfSize.x);
				size.y = Mathf.Max(size.y, halfSize.z);
				size.z = Mathf.Max(size.z, halfSize.y);
			} else {
				if ((meshFilter = target.GetComponentInChildren<MeshFilter>()) != null) {
					meshSize = meshFilter.sharedMesh.bounds.size;
					size.x = Mathf.Max(size.x, meshSize.x);
					size.y = Mathf.Max(size.y, meshSize.z);
					size.z = Mathf.Max(size.z, meshSize.y);
				}
			}
		}
		/// <summary>
		/// Recurses depth-first, so every descendant gets the layer.
		/// </summary>
		public static void SetLayerRecursively(GameObject target, int layer) {
			target.layer = layer;
			Transform targetTransform = target.transform;
			for (int index = 0, count = targetTransform.childCount; index < count; index++) {
				SetLayerRecursively(targetTransform.GetChild(index).gameObject, layer);
			}
		}
		/// <summary>
		/// Searches depth-first in pre-order and returns the first match. A node whose name matches
		/// but has no T does not stop the search of its children.
		/// </summary>
		public static T FindInChildren<T>(Transform root, string name) where T : Component {
			if (root != null) {
				if (root.gameObject.name.Equals(name)) {
					T component = root.GetComponent<T>();
					if (component != null) {
						return component;
					}
				}
				for (int index = 0, count = root.childCount; index < count; index++) {
					T found = FindInChildren<T>(root.GetChild(index), name);
					if (found != null) {
						return found;
					}
				}
			}
			return null;
		}
		/// <summary>
		/// True when any touch began or mouse button 0, 1 or 2 went down this frame. B is the
		/// matching test for touches that ended and buttons released.
		/// </summary>
		public static bool isTouchDown() {
			for (int touchIndex = 0; touchIndex < Input.touchCount; touchIndex++) {
				if (Input.GetTouch(touchIndex).phase == TouchPhase.Began) {
					return true;
				}
			}
			for (int button = 0; button < 3; button++) {
				if (Input.GetMouseButtonDown(button)) {
					return true;
				}
			}
			return false;
		}
		public static bool B() {
			for (int touchIndex = 0; touchIndex < Input.touchCount; touchIndex++) {
				if (Input.GetTouch(touchIndex).phase == TouchPhase.Ended) {
					return true;
				}
			}
			for (int button = 0; button < 3; button++) {
				if (Input.GetMouseButtonUp(button)) {
					return true;
				}
			}
			return false;
		}
		
		[d.Marker]public static bool H(string path) {
			FileInfo file;
			file = new FileInfo(path);
			return file.Exists;
		}
		/// <summary>
		/// A missing file reports 0 bytes.
		/// </summary>
		[d.Marker]public static long h(string path) {
			FileInfo file;
			file = new FileInfo(path);
			if (!file.Exists) {
				return 0L;
			}
			return file.Length;
		}
		
		/// <summary>
		/// Removes the suffix repeatedly: "a.txt.txt" with ".txt" becomes "a". An empty suffix
		/// leaves the text unchanged.
		/// </summary>
		public static void A(ref string text, string suffix) {
			int textLength, suffixLength;
			textLength = text.Length;
			suffixLength = suffix.Length;
			if (suffixLength > 0) {
				for (; ; ) {
					if (textLength < suffixLength) {
						break;
					}
					if (!text.Substring(textLength - suffixLength, suffixLength).Equals(suffix)) {
						break;
					}
					text = text.Remove(textLength - suffixLength, suffixLength);
					textLength -= suffixLength;
				}
			}
		}
		public static byte[] A(byte[] first, byte[] second) {
			byte[] result;
			result = new byte[first.Length + second.Length];
			first.CopyTo(result, 0);
			second.CopyTo(result, first.Length);
			return result;
		}
		/// <summary>
		/// Swaps two byte runs of count bytes in place. Invalid arguments do nothing. The forward
		/// run stops at the first out-of-range index. The backward run starts at the last pair and
		/// skips out-of-range pairs, so it performs the same in-range swaps in reverse order, which
		/// is how the a(...) inverses undo A(...).
		/// </summary>
		public static void A(byte[] data, int first, int second, int count, bool reverse = false) {
			int length;
			int backIndex, forwardIndex;
			byte swap;
			if (data == null || first < 0 || second < 0 || count <= 0) {
				return;
			}
			length = data.Length;
			if (reverse) {
				first += count - 1;
				second += count - 1;
				for (backIndex = 0; backIndex < count; backIndex++, first--, second--) {
					if (first >= length || second >= length) {
						continue;
					}
					swap = data[first];
					data[first] = data[second];
					data[second] = swap;
				}
			} else {
				for (forwardIndex = 0; forwardIndex < count; forwardIndex++, first++, second++) {
					if (first >= length || second >= length) {
						break;
					}
					swap = data[first];
					data[first] = data[second];
					data[second] = swap;
				}
			}
		}
		/// <summary>
		/// Joins each byte's ToString(format) with no separator; for example, "X2" gives two
		/// uppercase hex digits per byte. Null data gives an empty string.
		/// </summary>
		public static string B(byte[] data, string format = "") {
			int index;
			StringBuilder builder;
			if (data == null) {
				return string.Empty;
			}
			builder = new StringBuilder();
			for (index = 0; index < data.Length; index++) {
				builder.Append(data[index].ToString(format));
			}
			return builder.ToString();
		}
		
		/// <summary>
		/// Android uses the aax.TA() prefix with the aax.Ta() suffix, and iPhone uses aax.TB() with
		/// aax.Tb(). Every other platform uses aax.TB() with aax.TC(). The prefix is added only
		/// when withPrefix is true.
		/// </summary>
		public static string GetLocalAssetivePath(bool withPrefix) {
			switch (Application.platform) {
				case RuntimePlatform.Android:
					return (withPrefix ? aax.TA() : string.Empty) + Application.dataPath + aax.Ta();
				case RuntimePlatform.IPhonePlayer:
					return (withPrefix ? aax.TB() : string.Empty) + Application.dataPath + aax.Tb();
				case RuntimePlatform.WindowsPlayer:
					return (withPrefix ? aax.TB() : string.Empty) + Application.dataPath + aax.TC();
				case RuntimePlatform.WindowsWebPlayer:
					return (withPrefix ? aax.TB() : string.Empty) + Application.dataPath + aax.TC();
				case RuntimePlatform.WindowsEditor:
					return (withPrefix ? aax.TB() : string.Empty) + Application.dataPath + aax.TC();
				case RuntimePlatform.OSXPlayer:
					return (withPrefix ? aax.TB() : string.Empty) + Application.dataPath + aax.TC();
				case RuntimePlatform.OSXWebPlayer:
					return (withPrefix ? aax.TB() : string.Empty) + Application.dataPath + aax.TC();
				case RuntimePlatform.OSXEditor:
					return (withPrefix ? aax.TB() : string.Empty) + Application.dataPath + aax.TC();
				case RuntimePlatform.WP8Player:
					return (withPrefix ? aax.TB() : string.Empty) + Application.dataPath + aax.TC();
				default:
					return (withPrefix ? aax.TB() : string.Empty) + Application.dataPath + aax.TC();
			}
		}
	}
}
