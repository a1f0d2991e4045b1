/// <summary>
/// wrapper для enum-flagser
/// сделано для преодоления недостатков Mono
/// Применение:
/// 1) Объявляем enum с Flags
/// 2) Используем FlagsWrapper<TYPE_ENUM> whateverWeNamedIt = new FlagsWrapper<TYPE_ENUM>(enum with flags)//можно не инициализировать, тогда будет 0 и надо будет вручную потом выставлять флаги или задать их в конструкторе enum с флагами
/// 3) Если мы ранее инициализирова класс, то можем меняеть выставлять и удалять флаги методами Set, Reset, Toggle
/// и получать флаги методом Get
/// 4) Чтобы проверить наличие флага, то проверяем метод Has
/// 5) Используем виндовые флаги только
/// </summary>
/// <typeparam name="T">enum type</typeparam>
public class FlagsWrapper<T> where T : struct {

	/// <summary>
	/// Flags are kept as int, so the enum's underlying type must convert to int through boxing.
	/// </summary>
	private int iFlags;

	public FlagsWrapper(T flags) {

		// Unboxing a boxed enum straight to int throws unless its underlying type is int.
		iFlags = (int)(object) flags;
	}

	public FlagsWrapper(int flags) {

		iFlags = flags;
	}

	public FlagsWrapper() {

	}

	/// <summary>
	/// есть ли флаг mask
	/// </summary>
	public bool Has(T mask) {

		var imask = (int)(object) mask;
		// Has is true only when every bit of mask is set; a mask of zero is always true.
		return (iFlags & imask) == imask;
	}

	/// <summary>
	/// выставить флаг mask
	/// </summary>
	public void Set(T mask) {

		iFlags |= (int)(object) mask;
	}
	
	public void Set(T mask, bool value) {
	    if (value) {
			Set(mask);
		} else {
			Reset(mask);
		}
	}
	
	/// <summary>
	/// удалить флаг mask
	/// </summary>
	public void Reset(T mask) {

		var imask = (int)(object) mask;
		iFlags &= (~imask);
	}

	/// <summary>
	///  инвертировать флаг mask
	/// </summary>
	public void Toggle(T mask) {

		var imask = (int)(object) mask;
		iFlags ^= imask;
	}

	public T Get() {
		// Converts back by unboxing an int to T, which throws for an enum type; only a T of int
		// itself passes.
		return (T)(object) iFlags;
	}
}
