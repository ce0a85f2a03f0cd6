insert into students values (1, 'Ann', 'Oslo', 'F'), (2, 'Bo', 'Rome', 'M');
