/*
 * Identifies each tutorial step in declared order; INVALID is zero and the steps run contiguously
 * from _01 to _80, so each step's integer value equals its numeric prefix, e.g. _35_M3_BEGIN is
 * 35.
 */
namespace Game
{
	public enum TutorialStep // This ones are used only as identificator for
		// tutorial GUIs in Gui management.
	{
		
		/// <summary>
		/// Zero value, so a default or unset TutorialStep reads as INVALID.
		/// </summary>
		INVALID,
		
		_01_TUTORIAL_STARTED,
		/// <summary>
		/// Steps sharing a prefix such as M1 to M7 are bracketed by their own BEGIN and FINISH
		/// members.
		/// </summary>
		_02_M1_BEGIN,
		_03_M1_POPUP,
		_04_M1_SJ_1,
		_05_M1_SJ2_2_FAIL,
		_06_M1_SJ2_3_FAIL,
		_07_M1_SJ2_4_FAIL,
		_08_M1_FINISH,
		_09_LOADSCREEN,
		_10_M2_BEGIN,
		_11_M2_START_POPUP,
		_12_M2_START_PROMPT,
		_13_M2_BRAKE_1,
		_14_M2_NOHOLD_1,
		_15_M2_ACCEL_1,
		_16_M2_BRAKE_2,
		_17_M2_NOHOLD_2,
		_18_M2_ACCEL_2,
		_19_M2_BRAKE_3,
		_20_M2_NOHOLD_3,
		_21_M2_ACCEL_3,
		_22_M2_BRAKE_4,
		_23_M2_NOHOLD_4,
		_24_M2_ACCEL_4,
		_25_M2_BRAKE_5,
		_26_M2_NOHOLD_5,
		_27_M2_ACCEL_5,
		_28_M2_FINISH,
		_29_M2_POSTRACE,
		_30_LOADSCREEN,
		_31_BIKE_SELECT,
		_32_BIKE_PURCHASED,
		_33_GARAGE_NEXT,
		_34_CITYMAP_NEXT,
		_35_M3_BEGIN,
		_36_M3_START_FAIL,
		_37_M3_BRAKE_1,
		_38_M3_NOHOLD_1,
		_39_M3_ACCEL_1,
		_40_M3_JUMP_1,
		_41_M3_BRAKE_2,
		_42_M3_NOHOLD_2,
		_43_M3_ACCEL_2,
		_44_M3_JUMP_2,
		_45_M3_JUMP_3,
		_46_M3_FINISH,
		_47_M3_POSTRACE,
		_48_UPGRADE_POPUP_CLICK,
		_49_UPGRADES_CLICK,
		_50_UPGRADE_PURCHASED,
		_51_POPUP_CLICK,
		_52_GARAGE_NEXT,
		_53_M4_BEGIN,
		_54_M4_START_FAIL,
		_55_M4_HOLD, 
		_56_M4_NOHOLD,
		_57_M4_RELEASE,
		_58_M4_FINISH,
		_59_M4_POSTRACE,
		_60_TRICK_POPUP_CLICK,
		_61_TRICKS_CLICKED,
		_62_TRICK_PURCHASED,
		_63_TRICK_EQUIPPED,
		_64_TUTORIAL_COMPLETE,
		_65_POPUP_CLICK,
		_66_M5_BEGIN,
		_67_M5_HOLD,
		_68_M5_NOHOLD,
		_69_M5_RELEASE,
		_70_M5_FINISH,
		_71_M6_BEGIN,
		_72_M6_HOLD,
		_73_M6_NOHOLD,
		_74_M6_RELEASE,
		_75_M6_FINISH,
		_76_M7_BEGIN,
		_77_M7_HOLD,
		_78_M7_NOHOLD,
		_79_M7_RELEASE,
		/// <summary>
		/// Last member; inserting a member earlier renumbers every later step, since values are
		/// implicit.
		/// </summary>
		_80_M7_FINISH
	}
}
