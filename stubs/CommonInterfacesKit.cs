// Stand-in for TorbeTra Flare's TELTATRO.CommonInterfacesKit: the publisher's file transporter interface.
using System.Collections.Generic;
using System.Threading.Tasks;
using TELTATRO.CoreKit;

namespace TELTATRO.CommonInterfacesKit
{
	public interface IFileTransporter
	{
		void ApplySettings(Dictionary<string, string> settings);
		/// <summary>Fails when the destination can't be reached.</summary>
		Task InitializeAsync(string user, string password);
		/// <summary>Copies the destination's zipped publish log to the file, keeping its time.</summary>
		Task DownloadLogFileAsync(IUrl file);
	}
}
