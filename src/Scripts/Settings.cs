/// <summary>
/// Stored player options as static properties: each get reads and each set writes PlayerPrefs
/// through Saver under a fixed key. When a key is absent, pressedLike reads false, music, SFX and
/// notifications read true, and language reads "english".
/// </summary>
public class Setting {
    public static bool pressedLike {
        get {
            return Saver.loadBool ("pressed_like");
        }
        set {
            Saver.save ("pressed_like", value);
        }
    }

    public static bool enableMusic {
        get {
            return Saver.loadBool ("enable_music", true);
        }
        set {
            Saver.save ("enable_music", value);
        }
    }

    public static bool enableSFX {
        get {
            return Saver.loadBool ("enable_sfx", true);
        }
        set {
            Saver.save ("enable_sfx", value);
        }
    }

	public static bool enableNotification {
		get {
			return Saver.loadBool ("enable_notification", true);
		}
		set {
			Saver.save ("enable_notification", value);
		}
	}
	public static string language {
		get {
			return Saver.loadString ("language", "english");
		}
		set {
			Saver.save ("language", value);
		}
	}
}
