/*
 * Holds one record as eight string values, each in a private field behind a get/set property that
 * stores and returns it with no checks or conversion. Every accessor is marked NoInlining, so the
 * JIT keeps each one as a separate call. The class does not link the values to each other, and a
 * new instance starts with all of them null.
 */
using System.Runtime.CompilerServices;

namespace CertificateDetectionService.Model
{
	public class TaxdiscModel
	{
		private string _id;

		private string _taxpayerid;

		private string _disctype;

		private string _discNo;

		private string _ip;

		private string _port;

		private string _certificatepwd;

		private string _status;

		public string ID
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _id;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_id = value;
			}
		}

		public string TaxpayerId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _taxpayerid;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_taxpayerid = value;
			}
		}

		public string DiscType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _disctype;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_disctype = value;
			}
		}

		public string discNo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _discNo;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_discNo = value;
			}
		}

		public string IP
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _ip;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_ip = value;
			}
		}

		/// <summary>
		/// Port is kept as text, like IP, so any caller that needs a number must parse it and
		/// handle null or non-numeric values itself.
		/// </summary>
		public string Port
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _port;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_port = value;
			}
		}

		public string CertificatePwd
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _certificatepwd;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_certificatepwd = value;
			}
		}

		/// <summary>
		/// Status is free text, and no set of allowed values is enforced here.
		/// </summary>
		public string Status
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _status;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_status = value;
			}
		}
	}
}
