namespace IdleDefense {
	// Told when its content changed.
	public interface IHasChanged {
		void HasChanged ();
	}
}
