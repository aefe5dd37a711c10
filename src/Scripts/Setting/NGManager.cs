// The game's own NGManager (guided battles), written from its callers: GamePlatform creates it at start, and no file asks more of it.
public class NGManager {
	private static NGManager sInstance;

	private NGManager() {
	}

	public static NGManager GetInstance() {
		if (sInstance == null) {
			sInstance = new NGManager();
		}
		return sInstance;
	}
}
