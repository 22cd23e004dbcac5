/*
 * Groups two strings, exposed as SUCCESS and ERROR, with one TaxdiscModel exposed as data, each a
 * plain get/set over a private field that starts null.
 */
using System.Runtime.CompilerServices;

namespace CertificateDetectionService.Model
{
	public class TaxdiscModelInfoResult
	{
		private string bd;

		private string be;

		private TaxdiscModel bf;

		public string SUCCESS
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return bd;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				bd = value;
			}
		}

		public string ERROR
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return be;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				be = value;
			}
		}

		/// <summary>
		/// TaxdiscModel is a class, so this property stores a reference, and changes made through
		/// it reach the same instance.
		/// </summary>
		public TaxdiscModel data
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return bf;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				bf = value;
			}
		}
	}
}
