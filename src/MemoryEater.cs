using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Скрипт, реализующий прогрессивное поедание памяти приложением.
/// Цель скрипта - сымитировать работу при больших объемах памяти, чтобы выявлять наиболее ёмкие по памяти объекты.
/// Скрипт создает GameObject с именем "MemoryEater", который со временем наполняет отведенную ему память.
///
/// Скрипт требует, чтобы был запущен native-плагин NativeUtils, реализующий функцию GetCurrentMemoryBytes.
/// 
/// Пользуется скриптом просто - в любом страртовом для приложения методе выполняется статичный вызов:
/// MemoryEater.Create();
/// Возможны многократные неконтролируемые повторные вызовы - он создаст только на один GameObject больше.
/// </summary>
public class MemoryEater : MonoBehaviour
{
	private const int KILO_STEP = 1024;
	// Интервал времени в секундах между последовательными добавлениями памяти. 
	// Бэкенд-техника и запуск сборщика мусора занимают связанное с этим время, и в результате реальный интервал отличается. 
	private readonly float TIME_STEP_SEC = 0f;

	// Список массивов байт, куда на самом деле размещается память. Чем больше этот список, тем больше "съедено" памяти.
	private List<byte[]> _data;

	// Размер в МБ занятой памяти, контролируется самим приложением. На деле его нужно сравнивать с totalMb.
	private int _fillMb
	{
		// Each list entry holds 1024 × 1024 bytes, so the count equals megabytes.
		get { return ( _data.Count * KILO_STEP ) / KILO_STEP; }
	}

	// Размер в МБ занятой памяти, реально получается у операционной системы.
	private int _totalMb
	{
		// Bytes shifted right by 20 give whole megabytes.
		get { return NativeUtils.GetCurrentMemoryBytes() >> 20; }
	}
	
	/// <summary>
	/// Создание объекта "MemoryEater". Статичный вызов.
	/// </summary>
	public static void Create()
	{
		// Every call adds another eater; each one allocates separately.
		new GameObject( "MemoryEater" ).AddComponent< MemoryEater >();
	}

	/// <summary>
	/// Инициализация скрипта. Находится здесь, потому что есть возможность подождать головоного мозга Unity.
	/// </summary>
	private void Start()
	{
		_data = new List<byte[]>();
		StartCoroutine( "EatMegabyteCoroutine" );
	}

	/// <summary>
	/// Корутина, которая в бесконечном цикле добавляет новую память, а потом ждет TIME_STEP_SEC секунд.
	/// </summary>
	private IEnumerator EatMegabyteCoroutine()
	{
		while( true )
		{
			AddMoreMemory();
			// With a zero step one megabyte is allocated every frame.
			if( TIME_STEP_SEC > 0 )
			{
				yield return new WaitForSeconds( TIME_STEP_SEC );
			}
			else
			{
				// Если не указано время, нужно уступить место обработке других корутин иначе скрипт повиснет в бесконечном цикле на память.
				yield return null;
			}
		}
	}

	/// <summary>
	/// Метод выделяет новый унифицированный блок памяти и присоединяет к списку _data, тем самым делая выделенную память недоступной для сборщика мусора.
	/// </summary>
	private void AddMoreMemory()
	{
		_data.Add( new byte[ KILO_STEP * KILO_STEP ] );
	}
}
