/*
 * A timed delivery of one trick grade, looked up by its id.
 */
namespace Game
{
public class TrickGradeDelivery : TimeDurable
{
public string trickGrade;

public TrickGradeRef TrickGrade(IReference reference)
{
	return reference.Get<TrickGradeRef>(trickGrade);
}
}
}
