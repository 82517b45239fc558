/*
 * Declares two integer enums: ParameterEnum counts up from Score = 1 to Version = 10, and
 * PhaseEnum from GuessWord = 0 to TheEnd = 10.
 */
using System;

namespace GameEngine
{
	public enum ParameterEnum
	{
		Score = 1,
		Phase,
		MaxScore,
		LastWord,
		HasTilted,
		LastPlay,
		GridRemains,
		Level,
		PuzzleWords,
		Version

	}

	public enum PhaseEnum
	{
		GuessWord=0,
		Puzzle,
		GetBadge,
		Wrong,
		Good,
		NextGame,
		Hit,
		Solve,
		NextLevel,
		WrongPuzzle,
		TheEnd
	}
}
