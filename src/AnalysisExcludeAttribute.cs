using System;

/// <summary>
/// Marks a class that the code analysis leaves out. It has no effect on the game.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class AnalysisExcludeAttribute : Attribute
{
}
