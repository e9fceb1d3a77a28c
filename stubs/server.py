#!/usr/bin/env python3
# Stand-in del server de juego SA-MP (no es el server real): contesta en 127.0.0.1 la
# consulta de información ('i') que manda el launcher, con los datos de sus argumentos.
# Uso: server.py PUERTO [jugadores] [máximo] [nombre]
import socket
import struct
import sys

port = int(sys.argv[1])
players = int(sys.argv[2]) if len(sys.argv) > 2 else 0
max_players = int(sys.argv[3]) if len(sys.argv) > 3 else 100
hostname = (sys.argv[4] if len(sys.argv) > 4 else "Server de prueba").encode("cp1252")

sock = socket.socket(socket.AF_INET, socket.SOCK_DGRAM)
sock.bind(("127.0.0.1", port))
while True:
    data, peer = sock.recvfrom(2048)
    # "SAMP" + ip(4) + puerto(2) + opcode: se devuelve la misma cabecera y después
    # contraseña(1), jugadores(2), máximo(2), largo del nombre(4) y el nombre.
    if len(data) >= 11 and data[:4] == b"SAMP" and data[10:11] == b"i":
        reply = data[:11] + struct.pack("<BHHI", 0, players, max_players, len(hostname)) + hostname
        sock.sendto(reply, peer)
