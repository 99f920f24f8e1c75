/*
 * Flushes every predefined registry key in turn, reporting each failure in its own message box
 * and, unless silent, a success box when none failed.
 */
using System.Windows.Forms;

namespace PRIRONOR.Spectra.SaveRegistry
{
	internal class SaveRegistry
	{
		private string GetWindowTitle()
		{
			return GetType().Name;
		}

		private void FlushKeys(System.Collections.Generic.ICollection<SystemRegistryKey> keys)
		{
			// Set by any failed key; the loop still goes on to flush the remaining keys.
			bool error = false;

			foreach (SystemRegistryKey key in keys)
			{
				try
				{
					key.Flush();
				}
				catch (System.IO.IOException ex)
				{
					error = true;

					MessageBox.Show(
						ex.Message, GetWindowTitle(), MessageBoxButtons.OK, MessageBoxIcon.Hand,
						MessageBoxDefaultButton.Button1);
				}
			}

			if (!Arguments.Instance.Silent && !error)
			{
				MessageBox.Show(
					"Registry successfully saved.", GetWindowTitle(), MessageBoxButtons.OK, MessageBoxIcon.Information,
					MessageBoxDefaultButton.Button1);
			}
		}

		public void Run()
		{
			FlushKeys(SystemRegistryKey.Keys);
		}
	}
}
