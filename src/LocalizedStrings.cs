/*
 * Each lookup passes this class's type to StringManager so the id is resolved in this kit's
 * strings, with s as the fallback text.
 */
using TELTATRO.CoreKit;

namespace TELTATRO.CatapultBatchTargetEditorKit
{
	internal abstract class LocalizedStrings : StringManager
	{
		public static new string Get( int id, string s )
		{ return StringManager.Get(typeof(LocalizedStrings), id, s ); }
		public static new string Get( StringList langs, int id, string s )
		{ return StringManager.Get( langs, typeof(LocalizedStrings), id, s ); }
		public static new string GetSL( int id, string s )
		{ return StringManager.GetSL( typeof(LocalizedStrings), id, s ); }
	};
}
