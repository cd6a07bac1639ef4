/// <summary>
/// Smart coroutine.
/// </summary>
public class SmartCoroutine {

    #region Delegates

    public delegate void OnEnded(bool _isKilled);

    #endregion

    #region Events

    public event OnEnded onEnded;

    #endregion

    #region Properties

    public bool isRunning { get; private set; }

    public System.Collections.IEnumerator mainCoroutine { get; private set; }

    public System.Collections.Generic.List<SmartCoroutine> subCoroutinesList { get; private set; }

    #endregion

    #region Fields

    public bool paused = false;

    private bool isKilled = false;

    #endregion

    #region Constructor

    public SmartCoroutine(System.Collections.IEnumerator _coroutine, bool _start = true) {
        mainCoroutine = _coroutine;
        if (_start) {
            Start();
        }
    }

    #endregion

    #region Public methods

    /// <summary>
	/// Start this instance.
	/// </summary>
	public virtual void Start() {
        isRunning = true;
        CoroutineManager.Instance.StartCoroutine(DoWork());
    }

    /// <summary>
    /// Starts as coroutine.
    /// </summary>
    /// <returns>The as coroutine.</returns>
    public virtual System.Collections.IEnumerator StartAsCoroutine() {
        isRunning = true;

        // Yielding on this waits until the main coroutine and all sub coroutines have ended.
        yield return CoroutineManager.Instance.StartCoroutine(DoWork());
    }

    /// <summary>
    /// Kill this instance.
    /// </summary>
    public virtual void Kill() {
        isKilled = true;
        isRunning = false;
        paused = false;
    }

    /// <summary>
    /// Gets the default coroutine.
    /// </summary>
    /// <returns>The default coroutine.</returns>
    public static System.Collections.IEnumerator GetDefaultCoroutine() {
        yield break;
    }

	/// <summary>
	/// Creates the and add sub coroutine.
	/// </summary>
	/// <returns>The and add sub coroutine.</returns>
	/// <param name="_coroutine">Coroutine.</param>
	public virtual SmartCoroutine CreateAndAddSubCoroutine(System.Collections.IEnumerator _coroutine) {
        // Created unstarted; the parent starts it from RunSubCoroutines.
        SmartCoroutine subCoroutine = new SmartCoroutine(_coroutine, false);

        AddSubCoroutine(subCoroutine);

        return subCoroutine;
    }

	/// <summary>
	/// Adds the sub coroutine.
	/// </summary>
	/// <param name="_coroutine">Coroutine.</param>
	public virtual void AddSubCoroutine(SmartCoroutine _coroutine) {
        if (subCoroutinesList == null) {
            subCoroutinesList = new System.Collections.Generic.List<SmartCoroutine>();
        }

        subCoroutinesList.Add(_coroutine);
    }

	/// <summary>
	/// Removes the sub coroutine.
	/// </summary>
	/// <param name="_coroutine">Coroutine.</param>
	public virtual void RemoveSubCoroutine(SmartCoroutine _coroutine) {
        if (subCoroutinesList != null && subCoroutinesList.Contains(_coroutine)) {
            subCoroutinesList.Remove(_coroutine);
        }
    }

	#endregion

	#region Coroutines

	/// <summary>
	/// The do work.
	/// </summary>
	/// <returns>The work.</returns>
	private System.Collections.IEnumerator DoWork() {
        // The first step runs one frame after Start, so callers can still subscribe to onEnded or
        // add sub coroutines after constructing with _start true.
        yield return null;

        // Kill only clears isRunning, so the loop stops at its next step and still raises onEnded,
        // with true.
        while (isRunning) {
            // While paused, the loop yields null each frame and does not advance mainCoroutine.
            if (paused) {
                yield return null;
            } else if (mainCoroutine.MoveNext()) {
                yield return mainCoroutine.Current;
            } else {
                // Sub coroutines run only after the main enumerator finishes, never after Kill,
                // one after another in list order.
                if (subCoroutinesList != null) {
                    yield return CoroutineManager.Instance.StartCoroutine(RunSubCoroutines());
                }
                isRunning = false;
            }
        }

        if (onEnded != null) {
            onEnded(isKilled);
        }
    }

    /// <summary>
    /// Runs the sub coroutines.
    /// </summary>
    /// <returns>The sub coroutines.</returns>
    private System.Collections.IEnumerator RunSubCoroutines() {
        // The list must not be changed while this foreach runs, or it throws.
        if (subCoroutinesList != null && subCoroutinesList.Count > 0) {
            foreach (var subCoroutine in subCoroutinesList) {
                yield return CoroutineManager.Instance.StartCoroutine(subCoroutine.StartAsCoroutine());
            }

            // Emptied once all have finished, so each sub coroutine runs once.
            subCoroutinesList.Clear();
        }
    }

	#endregion
}
