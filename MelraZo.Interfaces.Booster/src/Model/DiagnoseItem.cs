/*
 * Plain record of one diagnose message, with a language code, a value and a parent ID.
 */
namespace MelraZo.Interfaces.Booster.Model
{
	public class DiagnoseItem
	{
		public string	ID			{ get; set; }
		public string	LangCode	{ get; set; }
		public string	Value		{ get; set; }
		public string	ParentID	{ get; set; }	
	}
}
