/*
 * Defines SQLite-Net table classes for a word and translation store. A word row links by foreign
 * keys to its language, article variant and gender, and an article variant also links to a
 * language and a gender. A translate row pairs two word rows through WordId and TranslationId,
 * ties them to a family, and keeps an image string and a CountOK counter. WelnozoParameterInt
 * holds one integer value under an Id that the caller supplies.
 */
using SQLite.Net.Attributes;
using SQLiteNetExtensions.Attributes;

namespace GameEngine
{
	public class WelnozoWord
	{
		public WelnozoWord()
		{
		}

		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		[ForeignKey(typeof(WelnozoLanguage))]
		public int LanguageId { get; set; }
		[ManyToOne]
		public WelnozoLanguage Language { get; set; }
		[ForeignKey(typeof(WelnozoArticleVariant))]
		public int ArticleId { get; set; }
		[ManyToOne]
		public WelnozoArticleVariant Article { get; set; }
		[ForeignKey(typeof(WelnozoGender))]
		public int GenderId { get; set; }
		[ManyToOne]
		public WelnozoGender Gender { get; set; }
		public string Name { get; set; }
	}

	public class WelnozoLanguage
	{
		public WelnozoLanguage()
		{
		}

		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public string Name { get; set; }
	}

	public class WelnozoGender
	{
		public WelnozoGender()
		{
		}

		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public string Name { get; set; }
	}

	public class WelnozoArticleVariant
	{
		public WelnozoArticleVariant()
		{
		}

		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public string Name { get; set; }
		[ForeignKey(typeof(WelnozoLanguage))]
		public int LanguageId { get; set; }
		[ManyToOne]
		public WelnozoLanguage Language { get; set; }
		[ForeignKey(typeof(WelnozoGender))]
		public int GenderId { get; set; }
		[ManyToOne]
		public WelnozoGender Gender { get; set; }
	}

	public class WelnozoFamily
	{
		public WelnozoFamily()
		{
		}

		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public string Name { get; set; }
	}

	public class WelnozoTranslate
	{
		public WelnozoTranslate()
		{
		}

		[AutoIncrement, PrimaryKey]
		public int Id { get; set; }
		public int WordId { get; set; }
		/// <summary>
		/// The key property is named here because this class holds two references to WelnozoWord,
		/// and neither WordId nor TranslationId carries a ForeignKey attribute that would mark it
		/// as the key.
		/// </summary>
		[ManyToOne("WordId")]
		public WelnozoWord Word { get; set; }
		public int TranslationId { get; set; }
		[ManyToOne("TranslationId")]
		public WelnozoWord Translation { get; set; }
		[ForeignKey(typeof(WelnozoFamily))]
		public int FamilyId { get; set; }
		[ManyToOne]
		public WelnozoFamily Family { get; set; }
		public string Img { get; set; }
		public int CountOK { get; set; }

	}

	public class WelnozoParameterInt
	{
		public WelnozoParameterInt()
		{
		}

		/// <summary>
		/// Id has no AutoIncrement, so each row's Id must be set before insert, and inserting an Id
		/// that already exists breaks the primary key constraint.
		/// </summary>
		[PrimaryKey]
		public int Id { get; set; }
		public int Value { get; set; }
	}
}
