namespace DrareLix
{
	/// <summary>
	/// The type of the source file
	/// </summary>
	public enum SourceFileType
	{
		/// <summary>
		/// Source is dwg.
		/// </summary>
		dwg,
		/// <summary>
		/// Source is alg.
		/// </summary>
		alg,
		/// <summary>
		/// Surce is gpk
		/// </summary>
		gpk,
		/// <summary>
		/// Source is dtm
		/// </summary>
		dtm,
		/// <summary>
		/// Source ix tin
		/// </summary>
		tin,
		/// <summary>
		/// Source is unknown.
		/// </summary>
		none
	}
}
