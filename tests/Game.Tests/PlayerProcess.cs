using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

// The player as a user runs it: its own process, driven by console commands.
public sealed class PlayerProcess : IDisposable
{
	readonly Process m_process;
	readonly StringBuilder m_log = new StringBuilder();

	public PlayerProcess(string dir, string settings)
	{
		Directory.CreateDirectory(dir);
		string file = Path.Combine(dir, "settings.txt");
		File.WriteAllText(file, settings);
		ProcessStartInfo info = new ProcessStartInfo("dotnet");
		info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "player.dll"));
		info.ArgumentList.Add(file);
		info.RedirectStandardInput = true;
		info.RedirectStandardOutput = true;
		info.RedirectStandardError = true;
		info.UseShellExecute = false;
		m_process = Process.Start(info);
		// Standard error is drained on its own thread so a full pipe never stalls the player. The
		// lock guards the log while Log reads it.
		m_process.ErrorDataReceived += (s, e) => { lock (m_log) m_log.AppendLine(e.Data); };
		m_process.BeginErrorReadLine();
		// Consumes the startup output up to the first prompt, so each Run returns only its own
		// command's answer.
		ReadAnswer();
	}

	// what the game logged on standard error
	public string Log { get { lock (m_log) return m_log.ToString(); } }

	public string Run(string command)
	{
		m_process.StandardInput.WriteLine(command);
		// The answer is read right after this, so the command must already have reached the
		// player.
		m_process.StandardInput.Flush();
		return ReadAnswer();
	}

	// runs commands until the ui shows the text, or the time is up
	public string WaitFor(string text, int seconds = 10)
	{
		string ui = Run("ui");
		// There are seconds * 4 rounds of a quarter second each, so 10 seconds allows 40. The last
		// ui is returned even if the text never came, so callers assert on it.
		for (int i = 0; i < seconds * 4 && !ui.Contains(text); i++)
		{
			Run("wait 0.25");
			ui = Run("ui");
		}
		return ui;
	}

	// runs commands until the ui no longer shows the text, or the time is up
	public string WaitGone(string text, int seconds = 10)
	{
		string ui = Run("ui");
		for (int i = 0; i < seconds * 4 && ui.Contains(text); i++)
		{
			Run("wait 0.25");
			ui = Run("ui");
		}
		return ui;
	}

	// an answer ends with the console's next prompt
	string ReadAnswer()
	{
		StringBuilder sb = new StringBuilder();
		char[] c = new char[1];
		while (m_process.StandardOutput.Read(c, 0, 1) == 1)
		{
			sb.Append(c[0]);
			int n = sb.Length;
			// A prompt is "> " at the very start or right after a newline, so "> " inside a line
			// doesn't end the answer. For example, "ok\n> " comes back as "ok\n".
			if (n >= 2 && sb[n - 2] == '>' && sb[n - 1] == ' ' && (n == 2 || sb[n - 3] == '\n'))
				return sb.ToString(0, n - 2);
		}
		// Reached only when the output ends, for example when the player exits; whatever was read
		// is returned.
		return sb.ToString();
	}

	public void Dispose()
	{
		try
		{
			m_process.StandardInput.WriteLine("quit");
			m_process.StandardInput.Close();
			if (!m_process.WaitForExit(10000)) m_process.Kill(true);
		}
		catch (Exception) { }
		m_process.Dispose();
	}
}
