namespace Game
{
/// <summary>
/// Serves as a container of validation result for various operations with play rules.
/// Default value indicates successful validation.
/// </summary>
public class PlayRulesValidationResult
{
public bool result = true;
public string errorText;

/// <summary>
/// Restores the default successful state and clears any earlier message.
/// </summary>
public void SetNoError()
{
	result = true;
	errorText = null;
}

public void SetError(string errorText)
{
	result = false;
	this.errorText = errorText;
}
	
	
};
}
