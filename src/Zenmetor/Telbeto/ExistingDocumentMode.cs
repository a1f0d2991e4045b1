/*
 * Four choices for writing a document that already exists.
 */
namespace zenmetor.Telbeto
{
	public enum ExistingDocumentMode
	{
		REPLACE, 
		OVERWRITE, 
		ABORT, 
		IGNORE
	}
}
