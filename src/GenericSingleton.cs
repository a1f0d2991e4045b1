/// <summary>
/// Empty generic class whose type argument needs a parameterless constructor.
/// </summary>
public class GenericSingleton<T> where T : new() {
	
}
