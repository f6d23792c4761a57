namespace Constants
{
	/// <summary>
	/// kGameTypeNone is free play: neither adventures nor battles.
	/// </summary>
	public enum GameType
	{
		kGameTypeNone,
		kGameTypeAdventures,
		kGameTypeBattles
	}
	
	public enum EnemyType
	{
		kEnemyNone,
		kEnemyClownFish,
		kEnemyPufferFish,
		kEnemySeaHorse,
		kEnemyShark,
		kEnemyStingray,
		kEnemySeaGull,
		kEnemyDolphin,
		kEnemyTurtle,
		kEnemyOrca
	}
	
	/// <summary>
	/// kPlayerNone marks pooled enemies, kExtraMate family members; kExtraCount in an adventure
	/// accepts a kill of any extra.
	/// </summary>
	public enum ExtraType
	{
		kExtraNone,
		kExtraCount,
		kExtraMate,
		kPlayerNone
	}
	
	public enum GameState
	{
		kGameStateNotStarted,
		kGameStateStarted,
		kGameStatePaused,
		kGameStateEnded
	}
	
	public enum PlayerState
	{
		kPlayerIdle,
		kPlayerWalking,
		kPlayerRunning,
		kPlayerJumpingUp,
		kPlayerJumpingDown,
		kPlayerAttacking,
		kPlayerTakingDamage,
		kPlayerDead
	}
	
	public enum EnemyState
	{
		kEnemyFree,
		kEnemyIdle,
		kEnemyRunning,
		kEnemyChangingDirection,
		kEnemyAttacking,
		kEnemyDead
	}
	
	public enum FamilyMemberState
	{
		kFamilyMemberFree,
		kFamilyMemberIdle,
		kFamilyMemberRunning,
		kFamilyMemberChangingDirection,
		kFamilyMemberAttacking,
		kFamilyMemberRunningBack,
		kFamilyMemberDead
	}
	
	public enum CameraState
	{
		kCameraStarting,
		kCameraBack,
		kCameraTop,
		kCameraRotating
	}
	
	public enum HelpState
	{
		kHelpNoEnemy,
		kHelpNoFamily,
		kHelpOn
	}
	
	public enum AdventuresPanelType
	{
		kAdventuresPanelStart,
		kAdventuresPanelCompleted,
		kAdventuresPanelFailed
	}
	
	public enum EnemyTriggerType
	{
		kSomeEnemies,
		kBigEnemy
	}
	
	/// <summary>
	/// One adventure: kill goals paired by index with target types, the bonus paid on completion,
	/// and the extra that a kill must carry.
	/// </summary>
	public class AdventuresData
	{
		private string heading;
		private string description;
		private int[] killCount;
		private int bonus;
		private EnemyType[] targetType;
		private ExtraType extra;
		private int extraCount;
		
		public AdventuresData(string heading, string description, int[] killCount, int bonus, 
			EnemyType[] targetType, ExtraType extra, int extraCount)
		{
			this.heading = heading;
			this.description = description;
			this.killCount = killCount;
			this.bonus = bonus;
			this.targetType = targetType;
			this.extra = extra;
			this.extraCount = extraCount;
		}
		
		public string Heading()
		{
			return heading;
		}
		
		public string Description()
		{
			return description;
		}
		
		public int[] KillCount()
		{
			return killCount;
		}
		
		public int BonusValue()
		{
			return bonus;
		}
		
		public EnemyType[] TargetType()
		{
			return targetType;
		}
		
		public ExtraType Extra()
		{
			return extra;
		}
		
		public int ExtraCount()
		{
			return extraCount;
		}
	}
}
