<?xml version="1.0" encoding="utf-8"?>
<sml xmlns="http://www.suunto.com/schemas/sml">
 <DeviceLog>
  <Header>
   <DateTime>2024-05-04T10:00:00</DateTime>
   <Duration>60</Duration>
   <Distance>50</Distance>
   <PoolLength>25</PoolLength>
  </Header>
  <Samples>
   <Sample><Time>5</Time><Events><Swimming><Type>Stroke</Type></Swimming></Events></Sample>
   <Sample><Time>20</Time><Events><Swimming><Type>Turn</Type><TotalLengths>1</TotalLengths></Swimming></Events></Sample>
   <Sample><Time>25</Time><Events><Swimming><Type>Stroke</Type></Swimming></Events></Sample>
   <Sample><Time>40</Time><Events><Swimming><Type>Turn</Type><TotalLengths>2</TotalLengths></Swimming></Events></Sample>
   <Sample><Time>40</Time><Events><Lap><Type>Manual</Type><Duration>40</Duration><Distance>50</Distance></Lap></Events></Sample>
   <Sample><Time>60</Time><Events><Lap><Type>Manual</Type><Duration>20</Duration><Distance>0</Distance></Lap></Events></Sample>
  </Samples>
 </DeviceLog>
</sml>
