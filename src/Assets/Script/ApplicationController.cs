/*
 * A singleton created on first access; its only method forces a garbage collection.
 */
namespace IdleDefense
{
	public class ApplicationController
	{
		private static ApplicationController mInstance;

		public static ApplicationController Instance {
			get {
				if (mInstance == null) {
					mInstance = new ApplicationController ();
				}
				return mInstance;
			}
		}

		public void unloadResourceAndGarbageCollection ()
		{
			// Collects every generation and blocks until it is done.
			System.GC.Collect ();
		}
	}
}
