// The game's own NewGuideManager (screen guides), written from its callers: GamePlatform creates it at start, and no file asks more of it.
public class NewGuideManager {
	private static NewGuideManager sInstance;

	private NewGuideManager() {
	}

	public static NewGuideManager GetInstance() {
		if (sInstance == null) {
			sInstance = new NewGuideManager();
		}
		return sInstance;
	}
}
