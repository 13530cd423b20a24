/*
 * Cursor service with a settable active cursor and an event raised when it changes. The async call
 * schedules a processing cursor, Wait by default, with an optional idle cursor.
 */
using System;
using System.Threading.Tasks;
using Zenlelio.WELVIREL.UI.Enumerations;

namespace Zenlelio.WELVIREL.UI
{

	public interface IUICursorService
	{

		event EventHandler ActiveCursorChanged;

		Task<bool> ScheduleProcessingCursorAsync(EUICursors? processingCursor = EUICursors.Wait, EUICursors? idleCursor = null);

		EUICursors? ActiveCursor { get; set; }

	} // interface IUICursorService

} // namespace Zenlelio.WELVIREL.UI
