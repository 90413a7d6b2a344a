/*
 * Maps version numbers to fixture actions, plus the target version to reach.
 */
using System;
using System.Collections.Generic;

namespace FendaDex.Fixture
{
	public interface IFixturesProvider
	{
		int TargetVersion { get; }
		Dictionary<int, Action> GetFixturesByVersion();
	}
}
