/*List of categories of Sound Effects. */
public enum SoundEffect{
	//Buttons
	CLICK_BUTTON = 0,
	CLICK_HARD,
	
	//Paper
	CLICK_PAPER,
	CLICK_PAPER_HARD,
	TAB_FLIP,
	BOOK_FLIP,
	JOURNAL_CLOSE,
	PAGE_FLIP,
	
	PIN_SELECT,
	
	//Argument
	ARGUMENT_RECEIVED,
	ARGUMENT_CORRECT,
	ARGUMENT_WRONG,
	
	//Other
	HEARTBEAT,
	NOTIFICATION
}
